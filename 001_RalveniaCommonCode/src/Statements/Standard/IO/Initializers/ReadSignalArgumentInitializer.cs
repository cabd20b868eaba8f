/*
 * Supplies a default for one input argument of a statement instance: when OnInitialize is called
 * with the argument name "Signals", it stores a one-element int array holding 13 on the instance,
 * and any other name leaves the instance unchanged. The constructor only passes the language and
 * log services on to StatementArgumentInitializerBase.
 */
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Code.Statements.Instances;

namespace Ralvenia.Common.Code.Statements.Standard.IO.Initializers
{
    /// <summary>
    /// Defines the <see cref="ReadSignalArgumentInitializer" />
    /// </summary>
    public class ReadSignalArgumentInitializer : StatementArgumentInitializerBase
    {
        #region Constructors

        public ReadSignalArgumentInitializer(ILanguageService languageService, ILogService logService) : base(languageService, logService)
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
            if (argumentName == "Signals")
            {
                // A new array is built on each call, so two instances set here never share one
                // array object.
                instance.SetInputArgument<int[]>("Signals", new int[] { 13 });
            }
        }

        #endregion Methods
    }
}
