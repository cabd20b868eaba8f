/*
 * Builds a wizard question step that offers pick, place or both, and binds the user's choice to a
 * DualStereoConfiguration through the reader and writer delegates the caller supplies, so the step
 * itself keeps no copy of the value.
 */
using System;
using System.Resources;

using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Common.Communication.Vision.RobotComm;
using Ralvenia.Common.Communication.Util;
using Ralvenia.Common.Code.Processes.DualStereo;
using Ralvenia.Wpf.Common.Resources.Process;
using Ralvenia.Wpf.Common.Resources.Applications.ViewModels.Common;

namespace Ralvenia.Wpf.Common.Resources.Applications.ViewModels.DualStereo.Steps
{
	/// <summary>
	/// Step that asks the user to specify the stereo location
	/// </summary>
	class StepAskStereoLocation : StepAskQuestion
	{
		public StepAskStereoLocation(ILanguageService languageService, ILogService logService, Func<DualStereoConfiguration> configurationReader,
			Action<DualStereoConfiguration> configurationWriter)
			: base(languageService, logService)
		{
			IsPreviousAvailable = true;
			IsNextAvailable = true;

			Title = Translate("CALVOBEX_Step_StepAskStereoLocation_Title");
			TableOfContentsTitle = Translate("CALVOBEX_Step_StepAskStereoLocation_TableOfContents_Title");
			Instructions = Translate("CALVOBEX_Step_StepAskStereoLocation_Instructions");
			Details = Translate("CALVOBEX_Step_StepAskStereoLocation_Details");

			// Add options
			GetCurrentOption = () => (int)configurationReader();
			// The option value is cast straight to and from the enum with no range check, so the
			// order of the options added below must line up with the enum's numeric values.
			SetCurrentOption = value => configurationWriter((DualStereoConfiguration)value);

			AddOption("CALVOBEX_Step_StepAskStereoLocation_Pick");
			AddOption("CALVOBEX_Step_StepAskStereoLocation_Place");
			AddOption("CALVOBEX_Step_StepAskStereoLocation_Both");
		}
	}
}
