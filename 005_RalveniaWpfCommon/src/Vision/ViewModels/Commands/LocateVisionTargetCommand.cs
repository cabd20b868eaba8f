/*
 * Lets the user pick a camera and run the vision location process for the project data carried in
 * the command parameter, then hands the resulting transform to a callback. The command is enabled
 * only when connected, idle and given a VisionLocationCommandParameters.
 */
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Services.Working;
using System;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Commands
{
	public class LocateVisionTargetCommand : CommandBase
	{
		#region Fields
		private readonly IVisionPromptService visionPromptService;

		private readonly IVisionEngineClientService communicationService;

		private readonly IWorkingSource workSource;

		private readonly Func<RemoteCamera[]> camerasFunction;

		private readonly Action<GplTransform> setLocationFunction;

		/// <summary>
		/// Called with true before the location process and with false afterwards.
		/// </summary>
		private readonly Action<bool> initializationFunction;

		#endregion

		#region Properties

		public bool IsConnected
		{
			get
			{
				return communicationService.IsConnected;
			}
		}

		#endregion

		#region Constructors

		public LocateVisionTargetCommand(IVisionPromptService visionPromptService, IVisionEngineClientService communicationService, IWorkingSource workSource,
			Func<RemoteCamera[]> camerasFunction, Action<GplTransform> setLocationFunction, Action<bool> initializationFunction)
		{
			this.visionPromptService = visionPromptService;
			this.communicationService = communicationService;
			this.workSource = workSource;
			this.camerasFunction = camerasFunction;
			this.setLocationFunction = setLocationFunction;
			this.initializationFunction = initializationFunction;
		}

		#endregion

		#region Methods

		protected override bool OnCanExecute()
		{
			VisionLocationCommandParameters parameters = CommandParameter as VisionLocationCommandParameters;
			return IsConnected && !workSource.IsRunning && parameters != null;
		}

		protected override void OnExecute()
		{
			VisionLocationCommandParameters parameters = CommandParameter as VisionLocationCommandParameters;
			if (parameters == null) return;

			RemoteCamera[] cameras = camerasFunction();

			// If camera selection is cancelled nothing else runs, including the initialization
			// callback.
			if (visionPromptService.ShowCameraSelectionUI(cameras, out RemoteCamera camera))
			{
				try
				{
					// The finally block pairs this with a call passing false, even when the
					// process throws.
					initializationFunction(true);
					if (visionPromptService.ShowVisionLocationProcess(parameters.ProjectData, camera, out GplTransform location))
					{
						// Only an accepted location is passed to the callback; a cancelled process
						// passes nothing.
						setLocationFunction(location);
					}
				}
				finally
				{
					initializationFunction(false);
				}
			}
		}

		#endregion
	}
}
