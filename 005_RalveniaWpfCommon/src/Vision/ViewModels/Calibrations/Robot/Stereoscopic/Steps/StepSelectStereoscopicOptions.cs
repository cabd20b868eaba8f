/*
 * Defines the step where stereoscopic options are chosen. It only sets translated texts and
 * enables both Previous and Next, and it has no listeners, so moving on never depends on the
 * values picked.
 */
using Ralvenia.Common.Controllers.Handlers;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Wpf.Common.Vision.ViewModels.Calibrations.Robot.Steps;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Calibrations.Robot.Stereoscopic.Steps
{
	internal class StepSelectStereoscopicOptions : StepBase
	{
		public StepSelectStereoscopicOptions(ILanguageService languageService, ILogService logService)
			: base(languageService, logService, "StepSelectStereoscopicOptionsTemplate")
		{
			IsPreviousAvailable = true;
			IsNextAvailable = true;

			Title = Translate("PV_Step_SelectStereoscopicOptions_Title");
			TableOfContentsTitle = Translate("PV_Step_SelectStereoscopicOptions_TableOfContents_Title");
			Instructions = Translate("PV_Step_SelectStereoscopicOptions_Instructions");
			Details = Translate("PV_Step_SelectStereoscopicOptions_Details");

		}
	}
}
