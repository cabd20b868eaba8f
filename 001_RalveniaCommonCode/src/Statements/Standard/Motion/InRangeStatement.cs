using System;
using Ralvenia.Common.Code.DataTypes.Gpl;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Code.Statements.Standard.Motion.Resources;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Common.Code.Statements.Standard.Motion
{
    /// <summary>
    /// Robot statement that tests whether a location can be reached and writes the result to an int
    /// output.
    /// </summary>
    public class InRangeStatement : StatementDefinitionBase
    {
        public const string Statement_Identifier = "GPL_InRange";

        #region Input Properties
        public const string Argument_Location = "Location";
        #endregion

        #region Output Properties
        /// <summary>
        /// The output identifier is "Value", not the constant's name; sequences refer to the output
        /// by this string.
        /// </summary>
        public const string Output_IsInRange = "Value";
        #endregion

        public InRangeStatement(ILanguageService languageService) : base(languageService, Statement_Identifier,
            "Code_InRangeStatement_DisplayName", "Code_InRangeStatement_Description")
        {
            Category = Translate("Code_StatementCategory_Robot");
            // Version of this definition, kept with saved instances.
            Version = 3;

            this.AddInputArgument<GplLocationLink>(Argument_Location, "Code_InRangeStatement_Argument_Location",
                "Code_InputArgumentCategory_Configuration", true);

            // The result is an int, not a bool, so downstream statements read it as an integer.
            this.AddOutputArgument<int>(Output_IsInRange, "Code_InRangeStatement_Output_IsInRange");
        }

        #region StatementArgumentText Method
        /// <summary>
        /// Returns the text to display for a statement instance.
        /// </summary>
        /// <param name="statementRegistry">The statement registry to find the current statement loaded</param>
        /// <param name="state">The current sequence state</param>
        /// <param name="instance">The current statement instance</param>
        /// <returns>The text of the interpolated statement instance arguments</returns>
        public override string StatementArgumentText(IStatementRegistry statementRegistry, ISequenceState state, StatementInstance instance)
        {
            var location = instance.GetInputArgument<GplLocationLink>(Argument_Location);

            // The summary is only the location name, or a translated placeholder when no location
            // is linked.
            return location?.Name ?? Translate("Code_InRangeStatement_UndefinedLocation");
        }
        #endregion

        #region GetResources Method
        /// <summary>
        /// Gets the resources required by a statement instance.
        /// </summary>
        /// <param name="instance">The statement instance whose resources are requested.</param>
        /// <returns>An array of unique identifiers of the resources that the statement instance requires.</returns>
        public override Guid[] GetResources(StatementInstance instance)
        {
            // Needs only the in-range resource, independent of which location is chosen.
            return new Guid[]
            {
                InRangeResource.ResourceIdentifier
            };
        }
        #endregion
    }
}
