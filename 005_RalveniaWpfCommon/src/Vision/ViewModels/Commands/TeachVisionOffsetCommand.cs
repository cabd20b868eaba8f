/*
 * Teaches a new vision offset. The user picks a camera, and the teach process runs against the
 * parameter's project data, starting from the offset read through a callback. An accepted result
 * is written back through another callback. The command requires a connection, an idle work source
 * and a VisionLocationCommandParameters parameter.
 */
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Services.Working;
using System;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Commands
{
	public class TeachVisionOffsetCommand : CommandBase
	{
		#region Fields
		private readonly IVisionPromptService visionPromptService;

		private readonly IVisionEngineClientService communicationService;

		private readonly IWorkingSource workSource;

		private readonly Func<RemoteCamera[]> camerasFunction;

		private readonly Func<GplTransform> getCurrentOffsetFunction;

		private readonly Action<GplTransform> setCurrentOffsetFunction;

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

		public TeachVisionOffsetCommand(IVisionPromptService visionPromptService, IVisionEngineClientService communicationService, IWorkingSource workSource,
			Func<RemoteCamera[]> camerasFunction, Func<GplTransform> getCurrentOffsetFunction, Action<GplTransform> setCurrentOffsetFunction,
			Action<bool> initializationFunction)
		{
			this.visionPromptService = visionPromptService;
			this.communicationService = communicationService;
			this.workSource = workSource;
			this.camerasFunction = camerasFunction;
			this.getCurrentOffsetFunction = getCurrentOffsetFunction;
			this.setCurrentOffsetFunction = setCurrentOffsetFunction;
			this.initializationFunction = initializationFunction;
		}

		#endregion

		#region Methods
		protected override bool OnCanExecute()
		{
			// A parameter of any other type, or none, keeps the command disabled.
			VisionLocationCommandParameters parameters = CommandParameter as VisionLocationCommandParameters;
			return IsConnected && !workSource.IsRunning && parameters != null;
		}

		protected override void OnExecute()
		{
			VisionLocationCommandParameters parameters = CommandParameter as VisionLocationCommandParameters;
			if (parameters == null) return;

			RemoteCamera[] cameras = camerasFunction();

			if (visionPromptService.ShowCameraSelectionUI(cameras, out RemoteCamera camera))
			{
				// Read after a camera is chosen and before the initialization callback gets true,
				// so the process starts from the offset held at that moment.
				GplTransform currentOffset = getCurrentOffsetFunction();
				try
				{
					initializationFunction(true);
					if (visionPromptService.ShowTeachOffsetProcess(parameters.ProjectData, camera, currentOffset, out GplTransform newOffset))
					{
						// Only an accepted result is written back.
						setCurrentOffsetFunction(newOffset);
					}
				}
				finally
				{
					// Reached whenever a camera was chosen, so the true call above is undone even
					// if the teach process throws.
					initializationFunction(false);
				}
			}
		}

		#endregion
	}
}
