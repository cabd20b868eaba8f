/*
 * Defines the statement that fetches one value argument of a received message-server command. It
 * declares a required type and index as configuration inputs and an integer "Value" output. Its
 * editor text is built from a translated template, and it depends on the shared message-server
 * resource.
 */
using Ralvenia.Common.Code.DataTypes.Gpl;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Categories;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Code.Statements.Standard.MessageServer.Resources;
using Ralvenia.Common.Core.Language;
using System;

namespace Ralvenia.Common.Code.Statements.Standard.MessageServer
{
    public class GetMessageServerNumericCommandArgumentStatement : MessageServerStatementBase
    {
        /// <summary>
        /// Key under which this statement is registered and looked up.
        /// </summary>
        public const string Statement_Identifier = "GPL_MessageServerGetNumericArgument";

        /// <summary>
        /// Input identifiers. The generator and the validator read "Type" through this constant, so
        /// renaming it changes every one of them.
        /// </summary>
        public const string Argument_Type = "Type";
        public const string Argument_Index = "Index";
        public const string Output_Value = "Value";

        public GetMessageServerNumericCommandArgumentStatement(ILanguageService languageService) : base(languageService, Statement_Identifier, "Code_GetMessageServerNumericCommandArgumentStatement_DisplayName", "Code_GetMessageServerNumericCommandArgumentStatement_Description")
        {
            // The type input is declared as NumericArgumentType here, while the generator and the
            // validator read it as ValueArgumentType.
            AddInputArgument<NumericArgumentType>(Argument_Type, "Code_GetMessageServerNumericCommandArgumentStatement_Argument_Type", StatementInputArgumentCategories.Configuration, true);
            AddInputArgument<int>(Argument_Index, "Code_GetMessageServerNumericCommandArgumentStatement_Argument_Index", StatementInputArgumentCategories.Configuration, true);
            AddOutputArgument<int>(Output_Value, "Code_GetMessageServerNumericCommandArgumentStatement_Output_Value");
        }

        public override string StatementArgumentText(IStatementRegistry statementRegistry, ISequenceState state, StatementInstance instance)
        {
            var type = FormatArgumentText(statementRegistry, state, instance, Argument_Type);
            var index = FormatArgumentText(statementRegistry, state, instance, Argument_Index);
            // The translated template gets the type text as {0} and the index text as {1}. For
            // example, a template "{0} at {1}" with Integer and 4 gives "Integer at 4".
            var display = string.Format(Translate("Code_GetMessageServerNumericCommandArgumentStatement_ToString"), type, index);

            // The already-formatted string is passed through Translate a second time before it is
            // returned.
            return Translate(display);
        }

        public override Guid[] GetResources(StatementInstance instance)
        {
            return new Guid[] { MessageServerCommonResource.ResourceIdentifier };
        }
    }
}
