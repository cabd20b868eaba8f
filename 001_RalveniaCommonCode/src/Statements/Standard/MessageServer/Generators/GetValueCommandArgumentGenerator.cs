/*
 * Turns a get-command-argument statement into one line of generated GPL text that reads a
 * message-server command argument into a variable. It reads the chosen value type and the argument
 * index from the statement instance, then picks which variable link to read and which call to emit
 * from that type. For numeric and string types the call's result is assigned to the variable. For
 * profile, pallet and location types the variable's name is passed as the second argument of the
 * call instead.
 */
using Ralvenia.Common.Code.DataTypes.Gpl;
using Ralvenia.Common.Code.Generation;
using Ralvenia.Common.Code.Statements.Categories;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Definition.Inputs;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Core.Language;
using System;

namespace Ralvenia.Common.Code.Statements.Standard.MessageServer.Generators
{
    public class GetValueCommandArgumentGenerator : StatementGeneratorBase
    {
        public GetValueCommandArgumentGenerator(ILanguageService languageService) : base(languageService) { }

        /// <summary>
        /// Adds at most one line to segment.Lines. A type value that matches no case adds nothing
        /// and raises no error.
        /// </summary>
        protected override void Generate(GplCodeSegment segment)
        {
            var statementInstance = segment.StatementInstance;

            var type = statementInstance.GetInputArgument<ValueArgumentType>(GetMessageServerNumericCommandArgumentStatement.Argument_Type);
            // The index text comes from the base class and is inserted into the emitted call as it
            // is returned, without quoting.
            var index = GetArgumentValueType(statementInstance, GetMessageServerNumericCommandArgumentStatement.Argument_Index);

            switch (type)
            {
                case ValueArgumentType.Integer:
                    // The link names used in these cases are plain strings, so they must match the
                    // identifiers of the inputs the instance carries. Integer, Single and Double
                    // all read the same "NumericVariable" input.
                    var intVar = statementInstance.GetInputArgument<GplNumericVariableLink>("NumericVariable");
                    // For example, type Integer, index text 3 and a variable named count produce
                    // "count = MessageServer_GetCommandArgumentInteger(3)".
                    segment.Lines.Add($"{intVar.Name} = MessageServer_GetCommandArgumentInteger({index})");
                    break;
                case ValueArgumentType.Single:
                    var singleVar = statementInstance.GetInputArgument<GplNumericVariableLink>("NumericVariable");
                    segment.Lines.Add($"{singleVar.Name} = MessageServer_GetCommandArgumentSingle({index})");
                    break;
                case ValueArgumentType.Double:
                    var doubleVar = statementInstance.GetInputArgument<GplNumericVariableLink>("NumericVariable");
                    segment.Lines.Add($"{doubleVar.Name} = MessageServer_GetCommandArgumentDouble({index})");
                    break;
                case ValueArgumentType.String:
                    var strVar = statementInstance.GetInputArgument<GplStringVariableLink>("StringVariable");
                    segment.Lines.Add($"{strVar.Name} = MessageServer_GetCommandArgument({index})");
                    break;
                case ValueArgumentType.Profile:
                    var profileVar = statementInstance.GetInputArgument<GplProfileLink>("ProfileVariable");
                    // For example, a profile variable named p with index 2 produces
                    // "MessageServer_GetCommandArgumentProfile(2, p)". No assignment is emitted.
                    segment.Lines.Add($"MessageServer_GetCommandArgumentProfile({index}, {profileVar.Name})");
                    break;
                case ValueArgumentType.Pallet:
                    var palletVar = statementInstance.GetInputArgument<GplPalletLink>("PalletVariable");
                    segment.Lines.Add($"MessageServer_GetCommandArgumentPalletIndex({index}, {palletVar.Name})");
                    break;
                case ValueArgumentType.Location:
                    var locationVar = statementInstance.GetInputArgument<GplLocationLink>("LocationVariable");
                    segment.Lines.Add($"MessageServer_GetCommandArgumentLocation({index}, {locationVar.Name})");
                    break;
            }
        }
    }
}
