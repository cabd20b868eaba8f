/*
 * Base for setting up the arguments of a statement instance. Initialize passes the identifier of
 * each input argument to OnInitialize, and InitializeArgument does the same for one named
 * argument. The base OnInitialize does nothing, so subclasses override it and can use the stored
 * language and log services.
 */
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Common.Code.Statements.Definition
{
    public class StatementArgumentInitializerBase
    {
        protected ILanguageService LanguageService { get; private set; }
        protected ILogService LogService { get; private set; }

        public StatementArgumentInitializerBase(ILanguageService languageService, ILogService logService)
        {
            LanguageService = languageService;
            LogService = logService;
        }


        public void Initialize(StatementInstance instance)
        {
            // InputArguments returns a new array copy, so an override can add or remove arguments
            // on the instance without disturbing this loop.
            foreach (var inputArgument in instance.InputArguments)
            {
                OnInitialize(instance, inputArgument.InputIdentifier);
            }
        }

        public void InitializeArgument(StatementInstance instance, string argumentName)
        {
            OnInitialize(instance, argumentName);
        }

        /// <summary>
        /// The base version does nothing, so a subclass that does not override it leaves every
        /// argument unchanged.
        /// </summary>
        protected virtual void OnInitialize(StatementInstance instance, string argumentName)
        {
        }
    }
}
