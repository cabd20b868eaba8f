/*
 * Copies one calibration file, and its ".info" file when one exists, either to the controller file
 * system or to the vision server over FTP. The direction is fixed at construction. The file is
 * obtained from a delegate each time the command is checked or run, so it always uses the current
 * selection. Execution is possible only while both the controller and the vision engine are
 * connected and a file is selected.
 */
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Protocols.Ftp;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using System;

namespace Ralvenia.Common.Communication.Processes.Vision.Calibration
{
    public class TransferCalibrationCommand : BackgroundCommandBase
    {
        #region Private Fields

        private readonly ControllerHelper controllerHelper;
        private readonly IVisionEngineClientService visionEngineClientService;
        private readonly bool toController;
        private readonly Func<CalibrationFileInfo> calibrationFileHelper;

        #endregion

        #region Public Methods

        /// <summary>
        /// Both links are required in either direction, and a null selection disables the command;
        /// the caller must re-raise CanExecuteChanged when the selection changes.
        /// </summary>
        protected override bool OnCanExecute()
        {
            var file = calibrationFileHelper.Invoke();
            return ((controllerHelper.IsActive) && (visionEngineClientService.IsConnected) && (file != null));
        }

        #endregion

        #region Constructor

        public TransferCalibrationCommand(ILogService logService, ControllerHelper controllerHelper, IVisionEngineClientService visionEngineClientService,
            bool toController, Func<CalibrationFileInfo> calibrationFileHelper)
            : base(logService)
        {
            this.controllerHelper = controllerHelper;
            this.visionEngineClientService = visionEngineClientService;
            this.toController = toController;
            this.calibrationFileHelper = calibrationFileHelper;
        }

        #endregion

        #region BackgroundCommandBase Implementation

        protected override void OnExecute()
        {
            // The selection is read again here because it may have changed since CanExecute was
            // evaluated. Null ends the run without copying anything.
            var file = calibrationFileHelper.Invoke();
            if (file == null)
            {
                return;
            }

            if (toController)
            {
                var fileHelper = controllerHelper.FileSystem;
                fileHelper.PutFile(file.FilePath, CalibrationManagerSettings.ControllerFolder, file.FileName);
                // InfoFileName is set only when a ".info" file existed when the file was parsed,
                // so an empty name means there is no second file to send.
                if (!string.IsNullOrEmpty(file.InfoFileName))
                {
                    fileHelper.PutFile(file.InfoFilePath, CalibrationManagerSettings.ControllerFolder, file.InfoFileName);
                }
            }
            else
            {
                // A new FTP connection to the vision engine's current address is opened for each
                // run and closed in the finally block, even when an upload throws.
                var helper = new FtpClient(visionEngineClientService.ConnectedAddress,
                    "Ralvenia", "<ftp-password>", 3);
                try
                {
                    helper.PutFile(file.FilePath, CalibrationManagerSettings.VisionFolder, file.FileName);
                    if (!string.IsNullOrEmpty(file.InfoFileName))
                    {
                        helper.PutFile(file.InfoFilePath, CalibrationManagerSettings.VisionFolder, file.InfoFileName);
                    }
                }
                finally
                {
                    helper.Disconnect();
                }
            }
        }

        #endregion
    }
}
