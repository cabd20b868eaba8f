/*
 * Emits generated code that reports an error, waits for a response and clears the error tracking
 * variables. Generate reads the mode and message settings, then fills either a button mask or five
 * digital IO values depending on the mode. It registers a response variable bound to the
 * "Response" output and writes one ReportError call followed by the reset lines.
 * GetAvailableButtons turns the four Allow flags into the mask.
 */
using Ralvenia.Common.Code.Generation;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Code.Statements.Standard.General.Generators
{
    /// <summary>
    /// Creates a new instance of the <see cref="ReportErrorGenerator"/> class
    /// </summary>
    /// <param name="languageService">The service providing localization</param>
    public class ReportErrorGenerator : StatementGeneratorBase
    {
        public ReportErrorGenerator(ILanguageService languageService) : base(languageService)
        {
        }

        protected override void Generate(GplCodeSegment segment)
        {
            var instance = segment.StatementInstance;

            var mode = instance.GetInputArgument<ErrorReportingMode>("Mode");
            var useCustomMessage = instance.GetInputArgument<bool>("UseCustomMessage");
            var customMessage = GetArgumentValueType(instance, "CustomMessage");

            var buttons = "0";
            var signalOutput = "0";
            var retryInput = "0";
            var proceedInput = "0";
            var skipInput = "0";
            var abortInput = "0";

          
            // Default and WebDialog fill only the button mask, and DigitalIO fills only the five
            // IO values. Any other mode leaves all six at their text default of 0.
            switch(mode)
            {
                case ErrorReportingMode.Default:
                case ErrorReportingMode.WebDialog:
                    {
                        buttons = GetAvailableButtons(instance);
                        break;
                    }

                case ErrorReportingMode.DigitalIO:
                    {
                        signalOutput = GetArgumentValueType(instance, "SignalOutput");
                        retryInput = GetArgumentValueType(instance, "RetryInput");
                        proceedInput = GetArgumentValueType(instance, "ProceedInput");
                        // The skip input is read under the identifier RetrSkipInput, the same
                        // string ReportErrorStatement registers for its skip argument.
                        skipInput = GetArgumentValueType(instance, "RetrSkipInput");
                        abortInput = GetArgumentValueType(instance, "AbortInput");
                        break;
                    }
            }



            var variable = "@ERROR_RESPONSE@";
            var response = instance.FindOutputArgument("Response");
            // The response token is bound to the Response output through the ^{identifier}^ text,
            // and the declaration and call below use the same token.
            segment.AddVariable(variable, "errorResponse", "^{" + response.Identifier + "}^");

            segment.Lines.Add("Dim " + variable + " As Integer");

            // The arguments are positional: the mode as its integer value, then the shared error
            // tracking variables, the button mask, and the custom message flag. The message
            // follows, wrapped in double quotes, then the signal, retry, proceed, skip and abort
            // IO values.
            segment.Lines.Add(variable + " = ReportError(" + StringUtils.ToString((int)mode) + ", Error_Response, Error_ResponseMask, Error_Code, Error_Message, Error_Report, " + buttons + ", "
                                                                        + StringUtils.ToString(useCustomMessage) + ", \"" + customMessage + "\", "
                                                                        + signalOutput + ", "
                                                                        + retryInput + ", "
                                                                        + proceedInput + ", "
                                                                        + skipInput + ", "
                                                                        + abortInput + ")");
            segment.Lines.Add(""); // extra line just to make the gpl code look cleaner

            // These reset lines come after the call, so ReportError still receives the current
            // error code and message before they are cleared.
            segment.Lines.Add("' Clear Error Tracking Variables for State");
            segment.Lines.Add("Error_Exception = Nothing");
            segment.Lines.Add("Error_Code = 0");
            segment.Lines.Add("Error_Code_Previous = 0");
            segment.Lines.Add("Error_Message = \"\"");
            segment.Lines.Add("Error_State = 0");
            segment.Lines.Add("Error_ResponseMask = 0");
        }

        /// <summary>
        /// Builds the mask by adding 1 for retry, 2 for proceed, 4 for skip and 8 for abort;
        /// allowing retry and abort gives 9, and no flags gives 0.
        /// </summary>
        private string GetAvailableButtons(StatementInstance instance)
        {
            var allowRetry = instance.GetInputArgument<bool>("AllowRetry");
            var allowProceed = instance.GetInputArgument<bool>("AllowProceed");
            var allowSkip = instance.GetInputArgument<bool>("AllowSkip");
            var allowAbort = instance.GetInputArgument<bool>("AllowAbort");

            var buttons = 0;
            if(allowRetry)
            {
                buttons += 1;
            }
            
            if(allowProceed)
            {
                buttons += 2;
            }
        
            if(allowSkip)
            {
                buttons += 4;
            }

            if(allowAbort)
            {
                buttons += 8;
            }

            return string.Format(StringUtils.ToString(buttons) ?? "");
        }

    }
}
