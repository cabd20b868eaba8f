/*
 * Pairs an output argument's definition with its instance in a notifying wrapper; both are set
 * once in the constructor, as their setters are private and nothing else in the class assigns
 * them.
 */
using Ralvenia.Common.Code.Statements.Definition.Outputs;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Sequences
{
    public class OutputArgumentInstanceItem : PropertyNotifierBase
    {
        public OutputArgumentDefinition OutputDefinition { get; private set; }
        public OutputArgumentInstance OutputInstance { get; private set; }

        /// <summary>
        /// The language and log services go only to the base class.
        /// </summary>
        public OutputArgumentInstanceItem(ILanguageService languageService, ILogService logService, OutputArgumentDefinition outputArgumentDefinition, OutputArgumentInstance outputArgumentInstance)
            : base(languageService, logService)
        {
            OutputDefinition = outputArgumentDefinition;
            OutputInstance = outputArgumentInstance;
        }
    }
}
