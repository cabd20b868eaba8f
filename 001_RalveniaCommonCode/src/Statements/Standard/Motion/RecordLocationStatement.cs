/*
 * Defines a robot statement that records into a location according to a RecordLocationMode. Both
 * arguments are always visible, since no visibility override exists here. The summary combines the
 * location name with the translated mode. GetResources is not overridden in this class.
 */
using System;
using Ralvenia.Common.Code.DataTypes.Gpl;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Common.Code.Statements.Standard.Motion
{
    public class RecordLocationStatement : StatementDefinitionBase
    {
        public const string Statement_Identifier = "GPL_RecordLocation";

        #region Input Properties
        public const string Argument_Location = "Location";
        public const string Argument_Mode = "Mode";
        #endregion

        public RecordLocationStatement(ILanguageService languageService) : base(languageService, Statement_Identifier,
            "Code_RecordLocationStatement_DisplayName", "Code_RecordLocationStatement_Description")
        {
            Category = Translate("Code_StatementCategory_Robot");
            // Version is set to 2 here, while other statements in this folder set different values
            // or leave it unset.
            Version = 2;

            this.AddInputArgument<GplLocationLink>(Argument_Location, "Code_RecordLocationStatement_Argument_Location",
                "Code_InputArgumentCategory_Configuration", true);

            this.AddInputArgument<RecordLocationMode>(Argument_Mode, "Code_RecordLocationStatement_Argument_Mode",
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
            var location = instance.GetInputArgument<GplLocationLink>(Argument_Location);
            // A null location or a null Name both fall back to the translated undefined-location
            // text.
            string locationText = location?.Name ?? Translate("Code_RecordLocationStatement_UndefinedLocation");

            var mode = instance.GetInputArgument<RecordLocationMode>(Argument_Mode);
            // The mode enum value is passed to Translate directly for its display text.
            string modeText = Translate(mode);

            // The location text fills the first placeholder and the mode text the second.
            return string.Format(Translate("Code_RecordLocationStatement_Record"), locationText, modeText);
        }
        #endregion
    }
}
