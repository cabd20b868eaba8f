/*
 * Defines the first wizard step, which shows translated setup texts and an image, with Previous
 * disabled and Next enabled.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Calibrations.Robot.Steps
{
  internal class StepSetup : StepBase
  {
		#region Properties

		public string ImageName { get; set; }

		/// <summary>
		/// Builds a WPF pack URI into this assembly's Resources/Images folder, so ImageName must be
		/// set first or the path ends at the folder.
		/// </summary>
		public string ImageResource => $@"/Ralvenia.Wpf.Common;component/Resources/Images/{ImageName}";

		#endregion

		#region Constructors

		public StepSetup(ILanguageService languageService, ILogService logService)
      : base(languageService, logService, "StepSetupTemplate")
    {
      IsPreviousAvailable = false;
      IsNextAvailable = true;

      Title = Translate("PV_Step_Setup_Title");
      TableOfContentsTitle = Translate("PV_Step_Setup_TableOfContents_Title");
      Instructions = Translate("PV_Step_Setup_Instructions");
      Details = Translate("PV_Step_Setup_Details");
    }

		#endregion
	}
}
