/*
 * Wizard step for choosing locate options. It receives only language and logging services, so it
 * just sets translated texts and enables Previous and Next unconditionally.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Calibrations.Robot.Locate.Steps
{
	internal class StepSelectLocateOptions : Robot.Steps.StepBase
	{
		public StepSelectLocateOptions(ILanguageService languageService, ILogService logService)
			: base(languageService, logService, "StepSelectLocateOptionsTemplate")
		{
			IsPreviousAvailable = true;
			IsNextAvailable = true;

			Title = Translate("PV_Step_StepSelectLocateOptions_Title");
			TableOfContentsTitle = Translate("PV_Step_StepSelectLocateOptions_TableOfContents_Title");
			Instructions = Translate("PV_Step_StepSelectLocateOptions_Instructions");
			Details = Translate("PV_Step_StepSelectLocateOptions_Details");
		}
	}
}
