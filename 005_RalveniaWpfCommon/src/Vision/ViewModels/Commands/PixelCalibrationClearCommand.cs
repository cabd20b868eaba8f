/*
 * Provides a command that erases a camera's pixel calibration on the vision engine. It needs only
 * a live connection. On execution it reads the current cameras, lets the user select one, then
 * asks for confirmation. Only after both prompts succeed is the clear request sent for the chosen
 * camera.
 */
using System;
using Ralvenia.Common.Communication.Vision;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Point = System.Windows.Point;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Commands
{
    // based on ArmCameraCalibrationCommand
    class PixelCalibrationClearCommand : CommandBase
    {
        #region Services
        private readonly IVisionPromptService visionPromptService;
        private readonly IVisionEngineClientService communicationService;
        #endregion

        private readonly Func<RemoteCamera[]> camerasFunction;

        public bool IsConnected => communicationService.IsConnected;

        public PixelCalibrationClearCommand(IVisionPromptService visionPromptService, IVisionEngineClientService communicationService, Func<RemoteCamera[]> camerasFunction)
        {
            this.visionPromptService = visionPromptService;
            this.communicationService = communicationService;
            this.camerasFunction = camerasFunction;
        }

        /// <summary>
        /// No calibration-method flag is checked, so clearing is offered whenever the client is
        /// connected.
        /// </summary>
        protected override bool OnCanExecute() => IsConnected;

        protected override void OnExecute()
        {
            // Read at execution time, so the selection reflects the cameras available now.
            var cameras = camerasFunction.Invoke();
            if (visionPromptService.ShowCameraSelectionUI(cameras, out RemoteCamera remoteCamera))
            {
                // Declining either the camera selection or this confirmation leaves the stored
                // calibration unchanged.
                if (visionPromptService.ConfirmVisionClearPixelCalibration())
                {
                    communicationService.ClearPixelCalibration(remoteCamera);
                }
            }
        }
    }
}
