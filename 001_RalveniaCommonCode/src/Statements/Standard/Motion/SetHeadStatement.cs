using System;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Code.Statements.Standard.Motion.Resources;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Common.Code.Statements.Standard.Motion
{
    /// <summary>
    /// Robot statement that selects the active head by an int index.
    /// </summary>
    public class SetHeadStatement : StatementDefinitionBase
    {
        public const string Statement_Identifier = "GPL_SetHead";

        #region Input Properties
        public const string Argument_Head = "Head";
        #endregion

        public SetHeadStatement(ILanguageService languageService) : base(languageService, Statement_Identifier,
            "Code_SetHeadStatement_DisplayName", "Code_SetHeadStatement_Description")
        {
            Category = Translate("Code_StatementCategory_Robot");

            this.AddInputArgument<int>(Argument_Head, "Code_SetHeadStatement_Argument_Head",
                "Code_InputArgumentCategory_Configuration", true);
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
            // The summary is only the formatted head argument, so an expression shows as written
            // rather than as a number.
            return FormatArgumentText(statementRegistry, state, instance, Argument_Head);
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
            // Claims only the set-head resource.
            return new Guid[]
            {
                SetHeadResource.ResourceIdentifier
            };
        }
        #endregion
    }
}
