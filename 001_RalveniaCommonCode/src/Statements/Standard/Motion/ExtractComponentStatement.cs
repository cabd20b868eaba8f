/*
 * Defines a data statement that extracts one numeric component of a location into the double
 * output Value. Mode chooses between a Cartesian component, picked by CartesianMode, and a joint,
 * picked by JointIndex. IsInputArgumentVisible and StatementArgumentText both branch on that same
 * mode, so only the argument for the current mode is shown and described. A single
 * extract-component resource is reported.
 */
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
    public class ExtractComponentStatement : StatementDefinitionBase
    {
        public const string Statement_Identifier = "GPL_ExtractComponent";

        #region Input Properties
        public const string Argument_Location = "Location";
        public const string Argument_Mode = "Mode";
        public const string Argument_CartesianMode = "CartesianMode";
        public const string Argument_JointIndex = "JointIndex";
        #endregion

        #region Output Properties
        /// <summary>
        /// Name of the single output, registered as a double in the constructor.
        /// </summary>
        public const string Output_Value = "Value";
        #endregion

        public ExtractComponentStatement(ILanguageService languageService) : base(languageService, Statement_Identifier,
            "Code_ExtractComponentStatement_DisplayName", "Code_ExtractComponentStatement_Description")
        {
            Category = Translate("Code_StatementCategory_Data");

            this.AddInputArgument<GplLocationLink>(Argument_Location, "Code_ExtractComponentStatement_Argument_Location",
            "Code_InputArgumentCategory_Operation", true);
            this.AddInputArgument<ExtractComponentMode>(Argument_Mode, "Code_ExtractComponentStatement_Argument_Mode",
            "Code_InputArgumentCategory_Configuration", true);
            this.AddInputArgument<ExtractComponentCartesianMode>(Argument_CartesianMode, "Code_ExtractComponentStatement_Argument_CartesianMode",
            "Code_InputArgumentCategory_Operation", true);
            this.AddInputArgument<int>(Argument_JointIndex, "Code_ExtractComponentStatement_Argument_JointIndex",
            "Code_InputArgumentCategory_Operation", true);

            this.AddOutputArgument<double>(Output_Value, "Code_ExtractComponentStatement_Output_Value");
        }

        public override bool IsInputArgumentVisible(string argumentIdentifier, StatementInstance instance)
        {
            // Location and Mode are always visible, so a mode can always be chosen before its
            // dependent argument appears.
            if (argumentIdentifier == Argument_Mode || argumentIdentifier == Argument_Location)
                return true;

            // Stays false for any mode value not handled below, which hides both CartesianMode and
            // JointIndex.
            bool showArgument = false;

            var extractMode = instance.GetInputArgument<ExtractComponentMode>(Argument_Mode);

            switch (extractMode)
            {
                // Example: with Mode set to Joint, JointIndex is visible and CartesianMode is
                // hidden. With Cartesian, the reverse holds.
                case ExtractComponentMode.Cartesian:
                    showArgument = argumentIdentifier == Argument_CartesianMode;
                    break;

                case ExtractComponentMode.Joint:
                    showArgument = argumentIdentifier == Argument_JointIndex;
                    break;
            }

            return showArgument;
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
            var mode = instance.GetInputArgument<ExtractComponentMode>(Argument_Mode);

            var location = instance.GetInputArgument<GplLocationLink>(Argument_Location);
            string locationText = location?.Name ?? Translate("Code_ExtractComponentStatement_UndefinedLocation");

            // Returned unchanged as an empty string when the mode matches neither case.
            string extractText = string.Empty;

            switch (mode)
            {
                case ExtractComponentMode.Cartesian:
                    var cartesianMode = instance.GetInputArgument<ExtractComponentCartesianMode>(Argument_CartesianMode);
                    // The Cartesian mode enum value is passed to Translate directly to get its
                    // display text.
                    string cartesianModeText = Translate(cartesianMode);

                    extractText = string.Format(Translate("Code_ExtractComponentStatement_Cartesian"), locationText, cartesianModeText);
                    break;

                case ExtractComponentMode.Joint:
                    // The joint index goes through FormatArgumentText with the registry and state,
                    // unlike the Cartesian mode, which is a plain enum translation.
                    string jointIndexText = FormatArgumentText(statementRegistry, state, instance, Argument_JointIndex);

                    // The location text fills the first placeholder and the joint text the second.
                    extractText = string.Format(Translate("Code_ExtractComponentStatement_Joint"), locationText, jointIndexText);
                    break;
            }

            return extractText;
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
            // Exactly one resource is required, independent of mode.
            return new Guid[]
            {
                ExtractComponentResource.ResourceIdentifier
            };
        }
        #endregion
    }
}
