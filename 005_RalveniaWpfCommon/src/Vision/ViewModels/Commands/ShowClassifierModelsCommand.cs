/*
 * Opens the classifier model window through the prompt service, passing the shared VisionContext
 * given at construction. It is available only while the engine client is connected and the work
 * source is idle.
 */
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Services.Working;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Commands
{
	public class ShowClassifierModelsCommand : CommandBase
	{
		#region Fields
		private readonly IVisionPromptService visionPromptService;

		private readonly IVisionEngineClientService communicationService;

		private readonly IWorkingSource workingSource;

		/// <summary>
		/// Handed unchanged to the prompt service on each execution.
		/// </summary>
		private readonly VisionContext visionContext;

		#endregion

		#region Constructors

		public ShowClassifierModelsCommand(IVisionPromptService visionPromptService, IVisionEngineClientService communicationService, IWorkingSource workingSource, VisionContext visionContext)
		{
			this.visionPromptService = visionPromptService;
			this.communicationService = communicationService;
			this.workingSource = workingSource;
			this.visionContext = visionContext;
		}

		#endregion

		#region Methods

		protected override bool OnCanExecute()
		{
			// Checked again on each query, so disconnecting or starting work disables the command.
			return !workingSource.IsRunning && communicationService.IsConnected;
		}

		protected override void OnExecute()
		{
			visionPromptService.ShowClassifierModelUI(visionContext);
		}

		#endregion
	}
}
