/*
 * Opens the object finder template window through the prompt service with the VisionContext
 * supplied at construction. It is available only when the engine client is connected and no shared
 * work is running.
 */
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Services.Working;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Commands
{
	public class ShowObjectFinderTemplatesCommand : CommandBase
	{
		#region Fields
		private readonly IVisionPromptService visionPromptService;

		private readonly IVisionEngineClientService communicationService;

		private readonly IWorkingSource workSource;

		/// <summary>
		/// The same context instance is used on every execution; the field is readonly and is not
		/// reassigned.
		/// </summary>
		private readonly VisionContext visionContext;

		#endregion

		#region Constructors

		public ShowObjectFinderTemplatesCommand(IVisionPromptService visionPromptService, IVisionEngineClientService communicationService, IWorkingSource workSource, VisionContext visionContext)
		{
			this.visionPromptService = visionPromptService;
			this.communicationService = communicationService;
			this.workSource = workSource;
			this.visionContext = visionContext;
		}

		#endregion

		#region Methods

		protected override bool OnCanExecute()
		{
			// Both conditions come from live services, so availability follows the connection and
			// work state as they change.
			return !workSource.IsRunning && communicationService.IsConnected;
		}

		protected override void OnExecute()
		{
			visionPromptService.ShowObjectFinderTemplateUI(visionContext);
		}

		#endregion
	}
}
