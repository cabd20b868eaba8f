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
    /// Represents a statement which moves a specific axis to a specific position.
    /// </summary>
    public class MoveAxisStatement : StatementDefinitionBase
    {
        #region Constants

        /// <summary>
        /// The statement identifier.
        /// </summary>
        public const string Statement_Identifier = "GPL_MoveAxis";

        /// <summary>
        /// Argument for the axis number.
        /// </summary>
        public const string Argument_AxisNumber = "AxisNumber";

        /// <summary>
        /// Argument for the position to move to.
        /// </summary>
        public const string Argument_Position = "Position";

        /// <summary>
        /// Argument for indicating if the move should be relative or absolute.
        /// </summary>
        public const string Argument_Relative = "Relative";

        /// <summary>
        /// Argument for the profile to use.
        /// </summary>
        public const string Argument_Profile = "Profile";

        /// <summary>
        /// Argument for waiting until the motion is done.
        /// </summary>
        public const string Argument_WaitMotionDone = "WaitMotionDone";

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MoveAxisStatement" /> class.
        /// </summary>
        /// <param name="languageService">The language service.</param>
        public MoveAxisStatement(ILanguageService languageService)
            : base(languageService, Statement_Identifier, "Code_MoveAxisStatement_DisplayName", "Code_MoveAxisStatement_Description")
        {
            // Listed under the Motion category, and every argument is in Configuration.
            Category = Translate("Code_StatementCategory_Motion");

            // The axis number is an int and the position a double. Whether the position is
            // relative is decided by the separate Relative flag.
            AddInputArgument<int>(Argument_AxisNumber, "Code_MoveAxisStatement_Argument_AxisNumber", "Code_InputArgumentCategory_Configuration");
            AddInputArgument<double>(Argument_Position, "Code_MoveAxisStatement_Argument_Position", "Code_InputArgumentCategory_Configuration");
            AddInputArgument<bool>(Argument_Relative, "Code_MoveAxisStatement_Argument_Relative", "Code_InputArgumentCategory_Configuration");
            AddInputArgument<GplProfileLink>(Argument_Profile, "Code_MoveAxisStatement_Argument_Profile", "Code_InputArgumentCategory_Configuration");
            AddInputArgument<bool>(Argument_WaitMotionDone, "Code_MoveAxisStatement_Argument_WaitMotionDone", "Code_InputArgumentCategory_Configuration");
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Gets the statement text, without indentation and comment.
        /// </summary>
        /// <param name="statementRegistry">The statement registry.</param>
        /// <param name="state">The current sequence state.</param>
        /// <param name="instance">The statement instance.</param>
        /// <returns>The statement text.</returns>
        public override string StatementArgumentText(IStatementRegistry statementRegistry, ISequenceState state, StatementInstance instance)
        {
            string axisNumberText = FormatArgumentText(statementRegistry, state, instance, Argument_AxisNumber);
            string positionText = FormatArgumentText(statementRegistry, state, instance, Argument_Position);
            // The Relative flag only picks which translated sentence is shown. Both sentences take
            // {0} as the axis and {1} as the position.
            string translationKey = instance.GetInputArgument<bool>(Argument_Relative) ? "Code_MoveAxisStatement_MoveRelative" : "Code_MoveAxisStatement_MoveAbsolute";
            // For example, axis 3 with position 10.5 fills the chosen template with those two
            // values in that order.
            return string.Format(Translate(translationKey), axisNumberText, positionText);
        }

        /// <summary>
        /// Gets the ids of the resources (if any) used by the provided statement instance.
        /// </summary>
        /// <param name="instance">The statement instance to process.</param>
        /// <returns>Array of resource ids.</returns>
        public override Guid[] GetResources(StatementInstance instance)
        {
            // Only the MoveAxis resource is declared, whatever the profile or wait setting.
            return new[] { MoveAxisResource.ResourceIdentifier };
        }

        #endregion
    }
}
