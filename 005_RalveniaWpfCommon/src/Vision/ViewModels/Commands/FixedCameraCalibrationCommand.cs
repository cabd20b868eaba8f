/*
 * Provides a command that starts a fixed-camera calibration. It is enabled only while the vision
 * engine client is connected and reports FixedCamera among its calibration methods. On execution
 * it fetches the current cameras, asks the user to pick one, and passes that camera to the prompt
 * service's calibration process with the FixedCamera type. Cancelling the camera selection skips
 * the calibration.
 */
using System;
using System.Windows;
using Ralvenia.Common.Communication.Vision.RobotComm;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Point = System.Windows.Point;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Commands
{
    public class FixedCameraCalibrationCommand : CommandBase
    {
        #region Services
        private readonly IVisionPromptService visionPromptService;
        private readonly IVisionEngineClientService communicationService;
        #endregion

        /// <summary>
        /// Called at each execution, so the camera list is read fresh and never cached.
        /// </summary>
        private readonly Func<RemoteCamera[]> camerasFunction;

        public bool IsConnected => communicationService.IsConnected;

        public FixedCameraCalibrationCommand(IVisionPromptService visionPromptService, IVisionEngineClientService communicationService, Func<RemoteCamera[]> camerasFunction)
        {
            this.visionPromptService = visionPromptService;
            this.communicationService = communicationService;
            this.camerasFunction = camerasFunction;
        }

        /// <summary>
        /// Only the FixedCamera bit decides here; any other flags in the set are ignored.
        /// </summary>
        protected override bool OnCanExecute() => IsConnected &&
            communicationService.AvailableCalibrationMethods.HasFlag(CalibrationMethodFlags.FixedCamera);

        protected override void OnExecute()
        {
            var cameras = camerasFunction.Invoke();

            if (visionPromptService.ShowCameraSelectionUI(cameras, out RemoteCamera remoteCamera))
            {
                visionPromptService.ShowArmOrFixedCalibrationProcess(remoteCamera, PvCalibrationTypes.FixedCamera);
            }
        }
    }
}
