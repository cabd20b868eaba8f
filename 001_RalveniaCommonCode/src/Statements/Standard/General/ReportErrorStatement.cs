using Ralvenia.Common.Code.DataTypes.Gpl;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Generation;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Definition.Inputs;
using Ralvenia.Common.Code.Statements.Definition.Outputs;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Util;
using System;

namespace Ralvenia.Common.Code.Statements.Standard.General
{
    /// <summary>
    /// Statement that reports an error to the operator and returns their response as an integer
    /// output. Mode decides whether the operator answers through dialog buttons or through digital
    /// IO lines.
    /// </summary>
    public class ReportErrorStatement : StatementDefinitionBase
    {
        #region statement identification

        /// <summary>
        /// Defines the machine readable identifier of this statement type
        /// </summary>
        public const string Statement_Identifier = "GPL_ReportError";

        #endregion

        #region argument identification

        /// <summary>
        /// Specifies how the application should try and obtain the users response see <see cref="ErrorReportingMode"/>
        /// </summary>
        public const string Argument_Mode = "Mode";

        /// <summary>
        /// Allows the user to select retry if an error occurs
        /// </summary>
        public const string Argument_AllowRetry = "AllowRetry";

        /// <summary>
        /// Allows the user to proceed if an error occurs 
        /// </summary>
        public const string Argument_AllowProceed = "AllowProceed";
        /// <summary>
        /// Allows the user to skip if an error occurs
        /// </summary>
        public const string Argument_AllowSkip = "AllowSkip";

        /// <summary>
        /// Allows the user to abort if an error occurs
        /// </summary>
        public const string Argument_AllowAbort = "AllowAbort";
        /// <summary>
        /// The digital IO value that will be used to signal an error has occured
        /// </summary>
        public const string Argument_SignalOutput = "SignalOutput";

        /// <summary>
        /// The digital IO value that will indicate the user has selected Retry
        /// </summary>
        public const string Argument_RetryInput = "RetryInput";

        /// <summary>
        /// The digital IO value that will indicate the user has selected Proceed
        /// </summary>
        public const string Argument_ProceedInput = "ProceedInput";

        /// <summary>
        /// The digital IO value that will indicate the user has selected Skip
        /// </summary>
        public const string Argument_SkipInput = "RetrSkipInput";

        /// <summary>
        /// The digital IO value that will indicate the user has selected Abort
        /// </summary>
        public const string Argument_AbortInput = "AbortInput";

        /// <summary>
        /// This flag indicates if a user defined message will be used if an error occurs instead of the message associated with the last error body recieved
        /// </summary>
        public const string Argument_UseCustomMessage = "UseCustomMessage";
        /// <summary>
        /// The custom message to display if an error occurs and the user has selected use a custom message.
        /// </summary>
        public const string Argument_CustomMessage = "CustomMessage";

        #endregion

        #region output identification

        /// <summary>
        /// The users response to the reported error
        /// </summary>
        public const string Output_Response = "Response";

        #endregion

        #region constructor

        /// <summary>
        /// Creates a new instance of the <see cref="ReportErrorStatement"/> class
        /// </summary>
        /// <param name="languageService">The service providing localization</param>
        public ReportErrorStatement(ILanguageService languageService)
            : base(languageService,
                  Statement_Identifier,
                  "Code_ReportErrorStatement_DisplayName",
                  "Code_ReportErrorStatement_Description")
        {
            // Groups the statement under General in the editor palette, together with the other
            // statements in this folder.
            Category = Translate("Code_StatementCategory_General");

            // Mode is added first and is the only argument that is always visible. Every other
            // argument's visibility depends on it.
            AddInputArgument<ErrorReportingMode>(Argument_Mode, "Code_ReportErrorStatement_Argument_Mode", "Code_InputArgumentCategory_Configuration", true);
            // The four Allow flags become bits of the button mask in ReportErrorGenerator. In
            // Default and WebDialog modes, ReportErrorValidator requires at least one of them to
            // be true.
            AddInputArgument<bool>(Argument_AllowRetry, "Code_ReportErrorStatement_Argument_AllowRetry", "Code_InputArgumentCategory_Operation", true);
            AddInputArgument<bool>(Argument_AllowProceed, "Code_ReportErrorStatement_Argument_AllowProceed", "Code_InputArgumentCategory_Operation", true);
            AddInputArgument<bool>(Argument_AllowSkip, "Code_ReportErrorStatement_Argument_AllowSkip", "Code_InputArgumentCategory_Operation", true);
            AddInputArgument<bool>(Argument_AllowAbort, "Code_ReportErrorStatement_Argument_AllowAbort", "Code_InputArgumentCategory_Operation", true);
            // The five IO arguments are only used in DigitalIO mode. In the other modes the
            // generator emits 0 for each of them instead of the stored value.
            AddInputArgument<int>(Argument_SignalOutput, "Code_ReportErrorStatement_Argument_SignalOutput", "Code_InputArgumentCategory_Operation", true);
            AddInputArgument<int>(Argument_RetryInput, "Code_ReportErrorStatement_Argument_RetryInput", "Code_InputArgumentCategory_Operation", true);
            AddInputArgument<int>(Argument_ProceedInput, "Code_ReportErrorStatement_Argument_ProceedInput", "Code_InputArgumentCategory_Operation", true);
            // The identifier stored for this argument is "RetrSkipInput". ReportErrorGenerator
            // reads it by that literal string, so changing the constant's value alone would make
            // the generator read a different argument.
            AddInputArgument<int>(Argument_SkipInput, "Code_ReportErrorStatement_Argument_SkipInput", "Code_InputArgumentCategory_Operation", true);
            AddInputArgument<int>(Argument_AbortInput, "Code_ReportErrorStatement_Argument_AbortInput", "Code_InputArgumentCategory_Operation", true);
            // CustomMessage is only shown when this flag is set. The generator passes both values,
            // so the controller script decides which message is used.
            AddInputArgument<bool>(Argument_UseCustomMessage, "Code_ReportErrorStatement_Argument_UseCustomMessage", "Code_InputArgumentCategory_Operation", true);
            AddInputArgument<string>(Argument_CustomMessage, "Code_ReportErrorStatement_Argument_CustomMessage", "Code_InputArgumentCategory_Operation", true);

            // Receives the integer that ReportError returns in the generated script.
            // ReportErrorGenerator binds it to the @ERROR_RESPONSE@ variable.
            AddOutputArgument<int>(Output_Response, "Code_ReportErrorStatement_Output_Response");
        }

        /// <summary>
        /// Shows only the arguments that the selected mode uses. The Default and WebDialog branches
        /// are identical. A mode value not listed in the switch hides everything except Mode.
        /// </summary>
        public override bool IsInputArgumentVisible(string argumentIdentifier, StatementInstance instance)
        {
            if (argumentIdentifier == Argument_Mode)
            {
                return true;
            }

            bool isVisible = false;



            // Mode and UseCustomMessage are read on every call, even when the identifier being
            // tested doesn't depend on them.
            var mode = instance.GetInputArgument<ErrorReportingMode>(Argument_Mode);
            var useCustomMessage = instance.GetInputArgument<bool>(Argument_UseCustomMessage);

            switch (mode)
            {
                case ErrorReportingMode.Default:

                    // CustomMessage appears only while UseCustomMessage is true. Clearing the flag
                    // hides the text but keeps the stored value.
                    isVisible = argumentIdentifier == Argument_AllowRetry || 
                                argumentIdentifier == Argument_AllowProceed || 
                                argumentIdentifier == Argument_AllowSkip || 
                                argumentIdentifier == Argument_AllowAbort ||
                                argumentIdentifier == Argument_UseCustomMessage ||
                               (argumentIdentifier == Argument_CustomMessage && useCustomMessage);
                    break;

                case ErrorReportingMode.WebDialog:

                    isVisible = argumentIdentifier == Argument_AllowRetry ||
                                argumentIdentifier == Argument_AllowProceed ||
                                argumentIdentifier == Argument_AllowSkip ||
                                argumentIdentifier == Argument_AllowAbort ||
                                argumentIdentifier == Argument_UseCustomMessage ||
                               (argumentIdentifier == Argument_CustomMessage && useCustomMessage);
                    break;

                case ErrorReportingMode.DigitalIO:

                    // In DigitalIO mode the Allow flags and message arguments are hidden. This
                    // matches the generator, which ignores them in that mode.
                    isVisible = argumentIdentifier == Argument_SignalOutput ||
                                argumentIdentifier == Argument_RetryInput ||
                                argumentIdentifier == Argument_ProceedInput ||
                                argumentIdentifier == Argument_SkipInput ||
                                argumentIdentifier == Argument_AbortInput;
                    break;
            }

            return isVisible;
        }

        /// <summary>
        /// The editor summary is just the translated name of the mode, so two instances that differ
        /// only in their settings show the same text.
        /// </summary>
        public override string StatementArgumentText(IStatementRegistry statementRegistry, ISequenceState state, StatementInstance instance)
        {
            var mode = instance.GetInputArgument<ErrorReportingMode>(Argument_Mode);


            return Translate<ErrorReportingMode>(mode);
        }

        /// <summary>
        /// Every instance pulls in the default ReportError script resource, whatever its mode.
        /// </summary>
        public override Guid[] GetResources(StatementInstance instance)
        {
            return new Guid[] { Resources.ReportErrorDefaultResource.ResourceIdentifier };
        }

        #endregion
    }
}
