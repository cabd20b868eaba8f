/*
 * Sets the Head argument of a statement instance to the int 1 when OnInitialize is called with
 * that name. Any other name leaves the instance unchanged.
 */
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Common.Code.Statements.Standard.Motion.Initializers
{
    public class SetHeadArgumentInitializer : StatementArgumentInitializerBase
    {
        public SetHeadArgumentInitializer(ILanguageService languageService, ILogService logService)
        : base(languageService, logService)
        {
        }

        protected override void OnInitialize(StatementInstance instance, string argumentName)
        {
            switch (argumentName)
            {
                case "Head":
                    // The integer literal makes Head an int value, and writing 1.0 would store a
                    // double.
                    instance.SetInputArgument("Head", 1);
                    break;
            }
        }
    }
}
