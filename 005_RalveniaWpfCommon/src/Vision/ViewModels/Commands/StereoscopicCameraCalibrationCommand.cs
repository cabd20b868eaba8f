/*
 * Runs stereoscopic camera calibration for a camera the user picks from the list supplied by the
 * owner. initializationFunction is called with true before the calibration display and with false
 * afterwards. The finally block makes the false call happen even if the display throws.
 */
using System;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Services.Working;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Commands
{
    public class StereoscopicCameraCalibrationCommand : CommandBase
    {
        private readonly IVisionPromptService visionPromptService;
        private readonly IVisionEngineClientService communicationService;
        private readonly IWorkingSource workSource;
        private readonly Func<RemoteCamera[]> camerasFunction;
        /// <summary>
        /// Owner callback; this command only passes true then false around one calibration.
        /// </summary>
        private readonly Action<bool> initializationFunction;

        public bool IsConnected { get { return communicationService.IsConnected; } }

        public StereoscopicCameraCalibrationCommand(IVisionPromptService visionPromptService, IVisionEngineClientService communicationService, IWorkingSource workSource, Func<RemoteCamera[]> camerasFunction, Action<bool> initializationFunction)
        {
            this.visionPromptService = visionPromptService;
            this.communicationService = communicationService;
            this.workSource = workSource;
            this.camerasFunction = camerasFunction;
            this.initializationFunction = initializationFunction;
        }

        protected override bool OnCanExecute()
        {
            return IsConnected && !workSource.IsRunning;
        }

        protected override void OnExecute()
        {
            // The camera list is fetched at execution time; the selection prompt decides whether
            // calibration starts, and a cancelled prompt skips both callback calls.
            var cameras = camerasFunction();
            RemoteCamera camera;
            if (visionPromptService.ShowCameraSelectionUI(cameras, out camera))
            {
                initializationFunction(true);
                try
                {
                    visionPromptService.ShowStereoscopicCalibrationProcess(camera);
                }
                finally
                {
                    initializationFunction(false);
                }
            }
        }
    }
}
