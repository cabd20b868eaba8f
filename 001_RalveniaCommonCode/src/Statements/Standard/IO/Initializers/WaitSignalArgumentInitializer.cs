/*
 * Sets defaults for the Timeout, ErrorCode and CheckSignals input arguments of a statement
 * instance, picked by the argument name passed to OnInitialize. The values match those in
 * SignalArgumentInitializer, but there is no Signals branch, so a Signals argument receives no
 * value here. Any other name leaves the instance unchanged.
 */
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Code.Statements.Instances;

namespace Ralvenia.Common.Code.Statements.Standard.IO.Initializers
{
    /// <summary>
    /// Defines the <see cref="WaitSignalArgumentInitializer" />
    /// </summary>
    public class WaitSignalArgumentInitializer : StatementArgumentInitializerBase
    {
        #region Constructors

        public WaitSignalArgumentInitializer(ILanguageService languageService, ILogService logService) : base(languageService, logService)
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
            // Names are compared exactly and case-sensitively, and only one of the three branches
            // can match a given name.
            if (argumentName == "Timeout")
            {
                instance.SetInputArgument<int>("Timeout", 1000);
            }
            if (argumentName == "ErrorCode")
            {
                instance.SetInputArgument<int>("ErrorCode", -1000);
            }

            if (argumentName == "CheckSignals")
            {
                // A fresh array holding 10001 and -10002 is created on each call, so instances
                // never share it.
                instance.SetInputArgument<int[]>("CheckSignals", new int[] { 10001, -10002 });
            }
        }

        #endregion Methods
    }
}
