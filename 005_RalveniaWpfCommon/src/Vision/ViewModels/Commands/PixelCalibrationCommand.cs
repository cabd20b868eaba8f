/*
 * Lets the user pick a camera and then opens the pixel calibration process for it. The command is
 * enabled only while the vision engine is connected.
 */
using System;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Commands
{
    public class PixelCalibrationCommand : CommandBase
    {
        private readonly IVisionPromptService visionPromptService;
        private readonly IVisionEngineClientService communicationService;
        /// <summary>
        /// The delegate is called on each execution instead of being read once in the constructor,
        /// so the selection list reflects the cameras available at that moment.
        /// </summary>
        private readonly Func<RemoteCamera[]> camerasFunction;
        public bool IsConnected => communicationService.IsConnected;

        public PixelCalibrationCommand(IVisionPromptService visionPromptService,
            IVisionEngineClientService communicationService, Func<RemoteCamera[]> camerasFunction)
        {
            this.visionPromptService = visionPromptService;
            this.communicationService = communicationService;
            this.camerasFunction = camerasFunction;
        }


        protected override bool OnCanExecute()
        {
            return IsConnected;
        }

        protected override void OnExecute()
        {
            var cameras = camerasFunction();
            // When the selection UI returns false, nothing more happens and no calibration is
            // shown.
            if (visionPromptService.ShowCameraSelectionUI(cameras, out var selectedCamera))
            {
                visionPromptService.ShowPixelCalibrationProcess(selectedCamera);
            }
        }
    }
}
