/*
 * Triggers an image acquisition on the vision engine for whichever camera a supplied callback
 * currently reports. The command is enabled only while the engine client is connected, the shared
 * working source is idle and a camera is selected.
 */
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Working;
using System;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Commands
{
	public class AcquireImageCommand : CommandBase
	{
		#region Fields

		private readonly IVisionEngineClientService communicationService;

		private readonly IWorkingSource workSource;

		private readonly Func<RemoteCamera> cameraFunction;

		#endregion

		#region Properties

		public bool IsConnected
		{
			get
			{
				return communicationService.IsConnected;
			}
		}

		public RemoteCamera SelectedCamera
		{
			get
			{
				// Calls the callback on every read, so the camera may differ from one read to the
				// next.
				return cameraFunction();
			}
		}

		#endregion

		#region Constructors
		public AcquireImageCommand(IVisionEngineClientService communicationService,
			IWorkingSource workSource, Func<RemoteCamera> cameraFunction)
		{
			this.communicationService = communicationService;
			this.workSource = workSource;
			this.cameraFunction = cameraFunction;
		}

		#endregion

		#region Methods
		protected override bool OnCanExecute()
		{
			return IsConnected && !workSource.IsRunning && SelectedCamera != null;
		}

		protected override void OnExecute()
		{
			// Read once into a local so the null check and the acquisition use the same camera.
			RemoteCamera camera = SelectedCamera;
			if(camera != null)
			{
				communicationService.AcquireImage(camera.CameraNumber);
			}
		}
		#endregion
	}
}
