/*
 * Options step that only shows translated texts. Both navigation directions are always enabled,
 * and it keeps no state and reads no settings.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Wpf.Common.Resources.Process;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Processes.Robot.TemplateTrain.Steps
{
	internal class StepSelectObjectFinderTemplateOptions : StepBase
	{
		/// <summary>
		/// The step name passed to the base is the class name plus "Template", the same pattern the
		/// other template steps use.
		/// </summary>
		public StepSelectObjectFinderTemplateOptions(ILanguageService languageService, ILogService logService)
			: base(languageService, logService, nameof(StepSelectObjectFinderTemplateOptions) + "Template")
		{
			IsPreviousAvailable = true;
			IsNextAvailable = true;

			Title = Translate("PV_Step_StepSelectObjectFinderTemplateOptions_Title");
			TableOfContentsTitle = Translate("PV_Step_StepSelectObjectFinderTemplateOptions_TableOfContents_Title");
			Instructions = Translate("PV_Step_StepSelectObjectFinderTemplateOptions_Instructions");
			Details = Translate("PV_Step_StepSelectObjectFinderTemplateOptions_Details");
		}
	}
}
