/*
 * Provides a command that starts an arm-camera calibration. It is enabled only while the vision
 * engine client is connected and lists ArmCamera among its available calibration methods. On
 * execution it fetches the current cameras, lets the user pick one, and passes that camera to the
 * prompt service's calibration process with the ArmCamera type. If the user cancels the selection,
 * nothing further happens.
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
    public class ArmCameraCalibrationCommand : CommandBase
    {
        #region Services
        private readonly IVisionPromptService visionPromptService;
        private readonly IVisionEngineClientService communicationService;
        #endregion

        /// <summary>
        /// Invoked on every execution rather than once, so the selection dialog shows whatever
        /// cameras the supplier returns at that moment.
        /// </summary>
        private readonly Func<RemoteCamera[]> camerasFunction;

        public bool IsConnected => communicationService.IsConnected;

        public ArmCameraCalibrationCommand(IVisionPromptService visionPromptService, IVisionEngineClientService communicationService, Func<RemoteCamera[]> camerasFunction)
        {
            this.visionPromptService = visionPromptService;
            this.communicationService = communicationService;
            this.camerasFunction = camerasFunction;
        }

        /// <summary>
        /// HasFlag tests only the ArmCamera bit, so other method flags set alongside it do not
        /// disable the command.
        /// </summary>
        protected override bool OnCanExecute() => IsConnected &&
            communicationService.AvailableCalibrationMethods.HasFlag(CalibrationMethodFlags.ArmCamera);

        // based on FixedCameraCalibrationCommand
        protected override void OnExecute()
        {
            var cameras = camerasFunction.Invoke();

            if (visionPromptService.ShowCameraSelectionUI(cameras, out RemoteCamera remoteCamera))
            {
                visionPromptService.ShowArmOrFixedCalibrationProcess(remoteCamera, PvCalibrationTypes.ArmCamera);
            }
        }
    }
}
