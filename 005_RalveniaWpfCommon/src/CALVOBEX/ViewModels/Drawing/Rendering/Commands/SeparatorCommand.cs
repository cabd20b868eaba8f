/*
 * Toolbar entry that only adds a divider: it has no icon or labels, a Margin of 1 on the left and
 * right, and executing it does nothing.
 */
using System.Windows;

using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Drawing.Rendering.Commands
{
	public class SeparatorCommand : VisualizerCommandBase
	{
		public Thickness Margin { get; set; }
		public SeparatorCommand(ILogService logService, ILanguageService languageService, IVisualizerService visualizerService)
			: base(logService, languageService, visualizerService)
		{
			Margin = new Thickness(1,0,1,0);
			Scope = VisualizerCommandScope.Toolbar;
		}

		protected override void OnExecute()
		{
			// Nothing to do
		}
	}
}
