/*
 * Defines a motion statement that configures a trigger on a channel. The trigger can be disabled,
 * or set to fire at a percentage, a distance or a time measured from the start or the end of a
 * motion. Mode drives both IsInputArgumentVisible and StatementArgumentText. Each start/end pair
 * of modes exposes one value argument (Percent, Distance or Time) along with CurrentMotion and
 * Signal. The summary text uses only the channel and that one value, and a single move-trigger
 * resource is reported.
 */
using System;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Code.Statements.Standard.Motion.Resources;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Common.Code.Statements.Standard.Motion
{
    public class MoveTriggerStatement : StatementDefinitionBase
    {
        public const string Statement_Identifier = "GPL_MoveTrigger";

        #region Input Properties
        /// <summary>
        /// Each constant serves as both registration key and lookup key for its argument.
        /// </summary>
        public const string Argument_Channel = "Channel";
        public const string Argument_Mode = "Mode";
        public const string Argument_CurrentMotion = "CurrentMotion";
        public const string Argument_Signal = "Signal";
        public const string Argument_Percent = "Percent";
        public const string Argument_Distance = "Distance";
        public const string Argument_Time = "Time";
        #endregion

        public MoveTriggerStatement(ILanguageService languageService) : base(languageService, Statement_Identifier,
            "Code_MoveTriggerStatement_DisplayName", "Code_MoveTriggerStatement_Description")
        {
            Category = Translate("Code_StatementCategory_Motion");

            // The arguments split into configuration (Channel, Mode) and operation (the remaining
            // five). Visibility of the operation arguments depends on Mode.
            this.AddInputArgument<MoveTriggerChannel>(Argument_Channel, "Code_MoveTriggerStatement_Argument_Channel",
                "Code_InputArgumentCategory_Configuration", true);
            this.AddInputArgument<MoveTriggerMode>(Argument_Mode, "Code_MoveTriggerStatement_Argument_Mode",
                "Code_InputArgumentCategory_Configuration", true);
            this.AddInputArgument<bool>(Argument_CurrentMotion, "Code_MoveTriggerStatement_Argument_CurrentMotion",
                "Code_InputArgumentCategory_Operation", true);
            this.AddInputArgument<int>(Argument_Signal, "Code_MoveTriggerStatement_Argument_Signal",
                "Code_InputArgumentCategory_Operation", true);
            this.AddInputArgument<double>(Argument_Percent, "Code_MoveTriggerStatement_Argument_Percent",
                "Code_InputArgumentCategory_Operation", true);
            this.AddInputArgument<double>(Argument_Distance, "Code_MoveTriggerStatement_Argument_Distance",
                "Code_InputArgumentCategory_Operation", true);
            this.AddInputArgument<double>(Argument_Time, "Code_MoveTriggerStatement_Argument_Time",
                "Code_InputArgumentCategory_Operation", true);
        }

        public override bool IsInputArgumentVisible(string argumentIdentifier, StatementInstance instance)
        {
            // Channel and Mode are always visible, whatever mode is selected.
            if (argumentIdentifier == Argument_Mode || argumentIdentifier == Argument_Channel)
                return true;

            // Stays false for Disable and any other mode not listed, so only Channel and Mode
            // remain visible then.
            bool showArgument = false;

            var mode = instance.GetInputArgument<MoveTriggerMode>(Argument_Mode);

            switch (mode)
            {
                // Start and end variants share the same visible set. Example: with
                // MMFromMotionEnd, Distance, CurrentMotion and Signal are shown while Percent and
                // Time are hidden.
                case MoveTriggerMode.PercentFromMotionStart:
                case MoveTriggerMode.PercentFromMotionEnd:
                    showArgument = argumentIdentifier == Argument_Percent || argumentIdentifier == Argument_CurrentMotion || argumentIdentifier == Argument_Signal;
                    break;

                case MoveTriggerMode.MMFromMotionStart:
                case MoveTriggerMode.MMFromMotionEnd:
                    showArgument = argumentIdentifier == Argument_Distance || argumentIdentifier == Argument_CurrentMotion || argumentIdentifier == Argument_Signal;
                    break;

                case MoveTriggerMode.TimeFromMotionStart:
                case MoveTriggerMode.TimeFromMotionEnd:
                    showArgument = argumentIdentifier == Argument_Time || argumentIdentifier == Argument_CurrentMotion || argumentIdentifier == Argument_Signal;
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
            // Returned as an empty string if the mode matches no case below.
            string translatedText = string.Empty;

            var channel = instance.GetInputArgument<MoveTriggerChannel>(Argument_Channel);
            // The channel enum value is passed to Translate directly and fills the first
            // placeholder in every mode's format string.
            string channelText = Translate(channel);

            var mode = instance.GetInputArgument<MoveTriggerMode>(Argument_Mode);

            switch (mode)
            {
                // Disable describes only the channel. No value argument is read.
                case MoveTriggerMode.Disable:
                    translatedText = string.Format(Translate("Code_MoveTriggerStatement_DisableChannel"), channelText);
                    break;

                // Each case has its own braces so that a local named text can be declared in every
                // case without clashing.
                case MoveTriggerMode.PercentFromMotionStart:
                {
                    // The value is formatted through FormatArgumentText with the registry and
                    // state, then placed as the second placeholder after the channel.
                    // CurrentMotion and Signal never appear in the summary.
                    string text = FormatArgumentText(statementRegistry, state, instance, Argument_Percent);

                    translatedText = string.Format(Translate("Code_MoveTriggerStatement_PercentFromMotionStart"), channelText, text);
                }
                break;

                case MoveTriggerMode.PercentFromMotionEnd:
                {
                    string text = FormatArgumentText(statementRegistry, state, instance, Argument_Percent);

                    translatedText = string.Format(Translate("Code_MoveTriggerStatement_PercentFromMotionEnd"), channelText, text);
                }
                break;

                case MoveTriggerMode.MMFromMotionStart:
                {
                    // Distance modes read Distance instead of Percent but otherwise follow the
                    // same two-placeholder pattern.
                    string text = FormatArgumentText(statementRegistry, state, instance, Argument_Distance);

                    translatedText = string.Format(Translate("Code_MoveTriggerStatement_MMFromMotionStart"), channelText, text);
                }
                break;

                case MoveTriggerMode.MMFromMotionEnd:
                {
                    string text = FormatArgumentText(statementRegistry, state, instance, Argument_Distance);

                    translatedText = string.Format(Translate("Code_MoveTriggerStatement_MMFromMotionEnd"), channelText, text);
                }
                break;

                case MoveTriggerMode.TimeFromMotionStart:
                {
                    // Time modes read Time, again with the channel first and the value second.
                    string text = FormatArgumentText(statementRegistry, state, instance, Argument_Time);

                    translatedText = string.Format(Translate("Code_MoveTriggerStatement_TimeFromMotionStart"), channelText, text);
                }
                break;

                case MoveTriggerMode.TimeFromMotionEnd:
                {
                    string text = FormatArgumentText(statementRegistry, state, instance, Argument_Time);

                    translatedText = string.Format(Translate("Code_MoveTriggerStatement_TimeFromMotionEnd"), channelText, text);
                }
                break;
            }

            return translatedText;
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
            // One resource, the same for every mode including Disable.
            return new Guid[]
            {
                MoveTriggerResource.ResourceIdentifier
            };
        }
        #endregion
    }
}
