/*
 * Lets the user pick a camera and then opens the upward calibration process for it. The command is
 * enabled only while the engine is connected and reports corner-grid calibration as available.
 */
using System;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Commands
{
    public class UpwardCameraCalibrationCommand : CommandBase
    {
        private readonly IVisionPromptService visionPromptService;
        private readonly IVisionEngineClientService communicationService;
        /// <summary>
        /// The camera list is fetched through this delegate each time the command runs, not stored
        /// once.
        /// </summary>
        private readonly Func<RemoteCamera[]> camerasFunction;
        public bool IsConnected => communicationService.IsConnected;

        public UpwardCameraCalibrationCommand(IVisionPromptService visionPromptService,
            IVisionEngineClientService communicationService, Func<RemoteCamera[]> camerasFunction)
        {
            this.visionPromptService = visionPromptService;
            this.communicationService = communicationService;
            this.camerasFunction = camerasFunction;
        }


        protected override bool OnCanExecute()
        {
            // HasFlag tests only the CornerGrid bit, so any other methods reported alongside it do
            // not affect the result.
            return IsConnected && communicationService.AvailableCalibrationMethods.HasFlag(CalibrationMethodFlags.CornerGrid);
        }

        protected override void OnExecute()
        {
            var cameras = camerasFunction();
            // When the selection UI returns false, for example if the dialog is cancelled, the
            // upward calibration process is not opened.
            if (visionPromptService.ShowCameraSelectionUI(cameras, out var selectedCamera))
            {
                visionPromptService.ShowUpwardCalibrationProcess(selectedCamera);
            }
        }
    }
}
