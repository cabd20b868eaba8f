using Ralvenia.Common.Code.DataTypes.Gpl;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Definition.Inputs;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Core.Language;
using System;

namespace Ralvenia.Common.Code.Statements.Standard.Data
{
    /// <summary>
    /// The CalculateFrameStatement class is used to represent the Calculate Frame Statement.
    /// </summary>
    public class CalculateFrameStatement : StatementDefinitionBase
    {
        #region Constants 

        /// <summary>
        /// The identifier for the GPL_CalculateFrame statement.
        /// </summary>
        public const string Statement_Identifier = "GPL_CalculateFrame";

        /// <summary>
        /// Constant for the Mode argument.
        /// </summary>
        public const string Argument_Mode = "Mode";

        /// <summary>
        /// Constant for the OriginPosition argument.
        /// </summary>
        public const string Argument_OriginPosition = "OriginPosition";

        /// <summary>
        /// Constant for the XPosition argument.
        /// </summary>
        public const string Argument_XPosition = "XPosition";

        /// <summary>
        /// Constant for the YPosition argument.
        /// </summary>
        public const string Argument_YPosition = "YPosition";

        /// <summary>
        /// Constant for the Frame argument.
        /// </summary>
        public const string Argument_Frame = "Frame";

        #endregion

        #region Constructors 

        /// <summary>
        /// Creates a new instance of the <see cref="CalculateFrameStatement"/> class.
        /// </summary>
        /// <param name="languageService">The language service.</param>
        public CalculateFrameStatement(ILanguageService languageService) : base(languageService, Statement_Identifier, "Code_CalculateFrameStatement_DisplayName", "Code_CalculateFrameStatement_Description")
        {
            // The version number is kept with the statement definition, so changing the set or
            // meaning of the arguments below is a case for raising it.
            Version = 2;
            Category = Translate("Code_StatementCategory_Data");

            // The boolean passed here marks an argument as required. YPosition is the only
            // location passed false, because it is used only in three-point mode.
            AddInputArgument<CalculateFrameMode>(Argument_Mode, "Code_CalculateFrameStatement_Argument_Mode", "Code_InputArgumentCategory_Configuration", true, null);
            AddInputArgument<GplLocationLink>(Argument_OriginPosition, "Code_CalculateFrameStatement_Argument_OriginPosition", "Code_InputArgumentCategory_Operation", true, null);
            AddInputArgument<GplLocationLink>(Argument_XPosition, "Code_CalculateFrameStatement_Argument_XPosition", "Code_InputArgumentCategory_Operation", true, null);
            // Because YPosition is not required, the base validation does not report it when
            // empty. CalculateFrameValidator adds that check, but only for ThreePoint mode.
            AddInputArgument<GplLocationLink>(Argument_YPosition, "Code_CalculateFrameStatement_Argument_YPosition", "Code_InputArgumentCategory_Operation", false, null);
            AddInputArgument<GplFrameLink>(Argument_Frame, "Code_CalculateFrameStatement_Argument_Frame", "Code_InputArgumentCategory_Output", true, null);
        }

        #endregion

        #region Overridden Public Methods

        /// <summary>
        /// Gets the text for the statement argument displayed on the view.
        /// </summary>
        /// <param name="statementRegistry">The registry containing the statements.</param>
        /// <param name="state">The state associated with the statement.</param>
        /// <param name="instance">The instance of the statement to get the argument information.</param>
        /// <returns>
        /// Returns the text for the statement argument displayed on the view.
        /// </returns>
        public override string StatementArgumentText(IStatementRegistry statementRegistry, ISequenceState state, StatementInstance instance)
        {
            // An unset frame comes back as null. The null-conditional operator then falls through
            // to the translated placeholder text, so the view never shows an empty label.
            var location = instance.GetInputArgument<GplFrameLink>(Argument_Frame);
            return location?.Name ?? Translate("Code_CalculateFrameStatement_UndefinedFrame");
        }

        /// <summary>
        /// Gets whether the input argument with the specified identifier is visible.
        /// </summary>
        /// <param name="argumentIdentifier">The identifier of the argument being checked.</param>
        /// <param name="instance">The statement instance that contains who or where the argument is defined.</param>
        /// <returns>
        /// Returns the flag that states whether or not the input argument is visible.
        /// </returns>
        public override bool IsInputArgumentVisible(string argumentIdentifier, StatementInstance instance)
        {
            // Only YPosition depends on the mode. Every other argument stays visible, so this
            // check must change if another mode-specific argument is added.
            if (argumentIdentifier == Argument_YPosition)
            {
                // Hiding YPosition leaves any value already stored in it. The generator ignores
                // that value in TwoPoint mode.
                var mode = instance.GetInputArgument<CalculateFrameMode>(Argument_Mode);
                return mode == CalculateFrameMode.ThreePoint;
            }
            return true;
        }

        /// <summary>
        /// Gets the resource identifiers required by this instance.
        /// </summary>
        /// <param name="instance">The statement instance.</param>
        /// <returns>
        /// Returns an array of the required resource identifiers.
        /// </returns>
        public override Guid[] GetResources(StatementInstance instance)
        {
            // Each instance asks for the frame calculation module, which supplies the
            // Data_CalculateTwoPointFrame and Data_CalculateThreePointFrame routines that the
            // generator calls.
            var item = Resources.CalculateFrameResource.ResourceIdentifier;
            return new Guid[]
            {
                item
            };
        }

        #endregion
    }
}
