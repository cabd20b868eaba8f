using System;
using System.Linq;
using System.Text;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Code.Statements.Standard.Motion.Resources;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Common.Code.Statements.Standard.Motion
{
    /// <summary>
    /// Robot statement that can enable power and home the robot. The summary lists only the options
    /// that are switched on.
    /// </summary>
    public class InitializeControlStatement : StatementDefinitionBase
    {
        public const string Statement_Identifier = "GPL_InitializeControl";

        #region Input Properties
        public const string Argument_EnablePower = "EnablePower";
        public const string Argument_HomeRobot = "HomeRobot";
        #endregion

        public InitializeControlStatement(ILanguageService languageService) : base(languageService, Statement_Identifier, 
            "Code_InitializeControlStatement_DisplayName", "Code_InitializeControlStatement_Description")
        {
            Category = Translate("Code_StatementCategory_Robot");
            // The argument caption keys are also used as the summary text, so renaming a caption
            // changes the summary as well.
            this.AddInputArgument<bool>(Argument_EnablePower, "Code_InitializeControlStatement_Argument_EnablePower",
            "Code_InputArgumentCategory_Configuration", true);
            this.AddInputArgument<bool>(Argument_HomeRobot, "Code_InitializeControlStatement_Argument_HomeRobot",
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
            // Both flags are read as plain bools; false leaves their text out entirely.
            var enablePower = instance.GetInputArgument<bool>(Argument_EnablePower);
            var homeRobot = instance.GetInputArgument<bool>(Argument_HomeRobot);

            var builder = new StringBuilder();

            if (enablePower)
            {
                builder.Append(Translate("Code_InitializeControlStatement_Argument_EnablePower"));
                // Each included option ends with a space, so with both set the result is "power
                // home " with a trailing space.
                builder.Append(' ');
            }

            if (homeRobot)
            {
                builder.Append(Translate("Code_InitializeControlStatement_Argument_HomeRobot"));
                builder.Append(' ');
            }

            // Empty string when neither flag is set.
            return builder.ToString();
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
            // Initialization resource is claimed even when both flags are false.
            return new Guid[]
            {
                InitializeControlResource.ResourceIdentifier
            };
        }
        #endregion
    }
}
