/*
 * Final wizard step of the locate calibration. It only sets translated texts and enables both
 * Previous and Next from the start, with no state to watch.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Calibrations.Robot.Locate.Steps
{
	internal class StepLocateComplete : Robot.Steps.StepBase
	{
		public StepLocateComplete(ILanguageService languageService, ILogService logService)
			: base(languageService, logService, "StepLocateCompleteTemplate")
		{
			IsPreviousAvailable = true;
			IsNextAvailable = true;

			Title = Translate("PV_Step_Complete_Title");
			TableOfContentsTitle = Translate("PV_Step_Complete_TableOfContents_Title");
			Instructions = Translate("PV_Step_Complete_Instructions");
			Details = Translate("PV_Step_Complete_Locate");
		}
	}
}
