/*
 * A toolbar-only entry with no action, icon or text, which only carries a margin.
 */
using System.Windows;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Wpf.Common.Resources.Visualization.Commands.Base;

namespace Ralvenia.Wpf.Common.Resources.Visualization.Commands
{
    public class SeparatorCommand : VisualizerCommandBase
    {
        public Thickness Margin { get; set; }

        public SeparatorCommand(ILogService logService, ILanguageService languageService, IVisualizerContext visualizerContext)
            : base(logService, languageService, visualizerContext)
        {
            // Thickness takes left, top, right and bottom, so this gives 1 unit of space on each
            // side and none above or below.
            Margin = new Thickness(1, 0, 1, 0);
            Scope = VisualizerCommandScope.Toolbar;
        }

        /// <summary>
        /// Left empty, so executing the separator changes nothing.
        /// </summary>
        protected override void OnExecute()
        {
        }
    }
}
