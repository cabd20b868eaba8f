/*
 * Sets defaults for up to four input arguments of a statement instance, chosen by the argument
 * name passed to OnInitialize. Timeout gets 1000, ErrorCode gets -1000, Signals gets an array
 * holding 13, and CheckSignals gets an array holding 10001 and -10002. Any other name leaves the
 * instance unchanged. The constructor only passes its services on to
 * StatementArgumentInitializerBase.
 */
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Code.Statements.Instances;

namespace Ralvenia.Common.Code.Statements.Standard.IO.Initializers
{
    /// <summary>
    /// Defines the <see cref="SignalArgumentInitializer" />
    /// </summary>
    public class SignalArgumentInitializer : StatementArgumentInitializerBase
    {
        #region Constructors

        public SignalArgumentInitializer(ILanguageService languageService, ILogService logService) : base(languageService, logService)
        {

        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// The OnInitialize
        /// </summary>
        /// <param name="instance">The instance<see cref="StatementInstance"/></param>
        /// <param name="argumentName">The argumentName<see cref="string"/></param>
        protected override void OnInitialize(StatementInstance instance, string argumentName)
        {
            // The checks are separate ifs rather than else-if, but the four names differ, so at
            // most one branch runs per call. Matching is exact and case-sensitive, so "timeout"
            // sets nothing.
            if (argumentName == "Timeout")
            {
                instance.SetInputArgument<int>("Timeout", 1000);
            }
            if (argumentName == "ErrorCode")
            {
                instance.SetInputArgument<int>("ErrorCode", -1000);
            }
            if (argumentName == "Signals")
            {
                instance.SetInputArgument<int[]>("Signals", new int[] { 13 });
            }

            if (argumentName == "CheckSignals")
            {
                // Each call builds a fresh two-element array, so instances do not share the same
                // array object.
                instance.SetInputArgument<int[]>("CheckSignals", new int[] { 10001, -10002 });
            }
        }

        #endregion Methods
    }
}
