/*
 * Fills in defaults for three arguments of a statement instance, one per OnInitialize call,
 * through SetInputArgument. Any other argument name is ignored.
 */
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Common.Code.Statements.Standard.Motion.Initializers
{
    public class DetectHeightArgumentInitializer : StatementArgumentInitializerBase
    {
        public DetectHeightArgumentInitializer(ILanguageService languageService, ILogService logService)
        : base(languageService, logService)
        {
        }

        protected override void OnInitialize(StatementInstance instance, string argumentName)
        {
            // Case labels and keys are identical strings, so keep them in step when renaming.
            switch (argumentName)
            {
                case "QuickMode":
                    instance.SetInputArgument("QuickMode", false);
                    break;

                case "MaximumSearchDistance":
                    // Both numeric defaults are negative doubles as written, and the .0 suffix
                    // keeps them double rather than int.
                    instance.SetInputArgument("MaximumSearchDistance", -400.0);
                    break;

                case "MaximumForce":
                    instance.SetInputArgument("MaximumForce", -15.0);
                    break;
            }
        }
    }
}
