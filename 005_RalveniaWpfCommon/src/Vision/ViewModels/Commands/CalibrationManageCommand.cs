/*
 * Opens the calibration manager through the vision prompt service. It is available only when the
 * vision engine client is connected and no shared work is running.
 */
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Services.Working;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Commands
{
	public class CalibrationManageCommand : CommandBase
	{
		#region Fields
		private readonly IVisionPromptService visionPromptService;

		private readonly IVisionEngineClientService communicationService;

		private readonly IWorkingSource workSource;

		#endregion

		#region Constructors

		public CalibrationManageCommand(IVisionPromptService visionPromptService, IVisionEngineClientService communicationService, IWorkingSource workSource)
		{
			this.visionPromptService = visionPromptService;
			this.communicationService = communicationService;
			this.workSource = workSource;
		}

		#endregion

		#region Methods

		protected override bool OnCanExecute()
		{
			// Both conditions are read on each query, so the command becomes available again only
			// after the work source stops and a connection exists.
			return !workSource.IsRunning && communicationService.IsConnected;
		}

		protected override void OnExecute()
		{
			visionPromptService.ShowCalibrationManagerProcess();
		}

		#endregion
	}
}
