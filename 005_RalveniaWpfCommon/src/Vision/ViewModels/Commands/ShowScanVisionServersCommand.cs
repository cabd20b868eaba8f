/*
 * Shows a scan for vision servers while the client is disconnected and the work source is idle,
 * and connects to the address the user picks.
 */
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Services.Working;
using System;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Commands
{
	internal class ShowScanVisionServersCommand : CommandBase
	{
		#region Fields
		private readonly IVisionPromptService visionPromptService;

		private readonly IVisionEngineClientService communicationService;

		private readonly IWorkingSource workSource;

		private readonly Action<string> setAddressFunction;

		#endregion

		#region Constructors
		public ShowScanVisionServersCommand(IVisionPromptService visionPromptService, IVisionEngineClientService communicationService,
			IWorkingSource workSource, Action<string> setAddressFunction)
		{
			this.visionPromptService = visionPromptService;
			this.communicationService = communicationService;
			this.workSource = workSource;
			this.setAddressFunction = setAddressFunction;
		}

		#endregion

		#region Methods
		protected override bool OnCanExecute()
		{
			// Enabled only while not connected, the opposite of the other vision commands here.
			return !workSource.IsRunning && !communicationService.IsConnected;
		}

		protected override void OnExecute()
		{
			if(visionPromptService.ShowScanVisionServersUI(out string newAddress, true))
			{
				// The chosen address goes to the callback before connecting, so the callback has
				// it even when Connect fails.
				setAddressFunction(newAddress);
				communicationService.Connect(newAddress);
			}
		}
		#endregion
	}
}
