/*
 * Gathers stereo calibration files from two sources, the robot controller and the vision engine,
 * and reports what it finds through one handler. OnExecute first wipes the temp folders left by an
 * earlier run and makes two fresh ones. For each reachable source it copies a remote directory
 * into that source's folder with TransferDirectory, then parses the local copies with
 * ExtractCalibrationFileInformation. The folder paths are kept in fields so ClearTemporaryFolders
 * can delete them later. The command can run only when at least one source is reachable.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Protocols.Ftp;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Communication.Util;

namespace Ralvenia.Common.Communication.Processes.Vision.Calibration
{
    public class ScanCalibrationsCommand : BackgroundCommandBase
    {
        #region Private Members

        private readonly ILanguageService languageService;
        private readonly ControllerHelper controllerHelper;
        private readonly IVisionEngineClientService visionEngineClientService;
        /// <summary>
        /// Called twice per run: first with true and the controller's files, then with false and
        /// the vision engine's files.
        /// </summary>
        private readonly Action<bool, CalibrationFileInfo[]> calibrationFileDetectedHandler;
        /// <summary>
        /// Set on each OnExecute and null until the first run, so ClearTemporaryFolders finds
        /// nothing to delete the first time.
        /// </summary>
        private string controllerTempFolder;
        private string visionTempFolder;

        #endregion

        public ScanCalibrationsCommand(
            ILanguageService languageService,
            ILogService logService,
            ControllerHelper controllerHelper,
            IVisionEngineClientService visionEngineClientService,
            Action<bool, CalibrationFileInfo[]> calibrationFileDetectedHandler)
            : base(logService)
        {
            this.languageService = languageService;
            this.controllerHelper = controllerHelper;
            this.visionEngineClientService = visionEngineClientService;
            this.calibrationFileDetectedHandler = calibrationFileDetectedHandler;
        }

        protected override bool OnCanExecute()
        {
            return controllerHelper.IsActive || visionEngineClientService.IsConnected;
        }

        protected override void OnExecute()
        {
            // Deletes the previous run's folders before the fields are overwritten below; without
            // this, those folders would stay on disk with nothing pointing at them.
            ClearTemporaryFolders();

            var robotCalibrationFiles = new List<CalibrationFileInfo>();
            var visionCalibrationFiles = new List<CalibrationFileInfo>();

            controllerTempFolder = FileUtils.CreateTempFolder();
            visionTempFolder = FileUtils.CreateTempFolder();

            // controller calibration files
            if (controllerHelper.IsActive)
            {
                TransferDirectory(controllerHelper.FileSystem, "/flash/pv/", controllerTempFolder);
                ExtractCalibrationFileInformation(controllerTempFolder, robotCalibrationFiles);
            }

            // vision calibration files
            if (visionEngineClientService.IsConnected)
            {
                // The client is disconnected in the finally below even when a transfer or parse
                // throws.
                var ftpClient = new FtpClient(visionEngineClientService.ConnectedAddress, "<FTP_USERNAME>", "<FTP_PASSWORD>", 3);

                try
                {
                    TransferDirectory(ftpClient, "/Calibrations/", visionTempFolder);
                    ExtractCalibrationFileInformation(visionTempFolder, visionCalibrationFiles);
                }
                finally
                {
                    ftpClient.Disconnect();
                }
            }

            // callbacks
            calibrationFileDetectedHandler(true, robotCalibrationFiles.ToArray());
            // Both calls happen on every run, so a source that was unreachable or had no matching
            // files is reported with an empty array.
            calibrationFileDetectedHandler(false, visionCalibrationFiles.ToArray());
        }

        /// <summary>
        /// Copies only the file entries listed in sourceDirectory, not subdirectories, into
        /// targetDirectory with one GetFile call per entry.
        /// </summary>
        private void TransferDirectory(IFtpClient ftpClient, string sourceDirectory, string targetDirectory)
        {
            var pvsFiles = ftpClient
               .GetDirectories(sourceDirectory)
               .Where(entry => entry.IsFile)
               .ToArray();

            var targetRoot = Path.GetFullPath(targetDirectory);

            // Ending the root with a separator stops the prefix test below from matching a sibling
            // folder: for root C:\T\ab, the path C:\T\ab2\x.pvs would otherwise pass.
            if (!targetRoot.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
            {
                targetRoot += Path.DirectorySeparatorChar;
            }

            foreach (var pvsFile in pvsFiles)
            {
                var remoteFilePath = Path.Combine(sourceDirectory, pvsFile.EntryName);
                // Resolved to a full path so that a name with relative parts is checked against
                // where it would really land.
                var localFilePath = Path.GetFullPath(Path.Combine(targetDirectory, pvsFile.EntryName));

                // An entry whose name resolves outside the target folder is skipped; with root
                // C:\T\ab\ and name ..\x.pvs the local path becomes C:\T\x.pvs, which fails this
                // test.
                if (!localFilePath.StartsWith(targetRoot, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                ftpClient.GetFile(remoteFilePath, localFilePath);
            }
        }

        private void ExtractCalibrationFileInformation(string tempFolder, List<CalibrationFileInfo> calibrationFiles)
        {
            // Only files matching Stereo*.pvs are read, so other downloaded files are ignored;
            // files that TryParse rejects are dropped without a message.
            var pvsFiles = Directory.GetFiles(tempFolder, "Stereo*.pvs");

            foreach (var pvsFile in pvsFiles)
            {
                CalibrationFileInfo calibrationFile;

                if (CalibrationFileInfo.TryParse(languageService, pvsFile, out calibrationFile))
                {
                    calibrationFiles.Add(calibrationFile);
                }
            }
        }

        /// <summary>
        /// Public so the owner can remove the downloaded copies once it is done with the reported
        /// files; each delete is recursive.
        /// </summary>
        public void ClearTemporaryFolders()
        {
            if (Directory.Exists(controllerTempFolder))
            {
                Directory.Delete(controllerTempFolder, true);
            }

            if (Directory.Exists(visionTempFolder))
            {
                Directory.Delete(visionTempFolder, true);
            }
        }
    }
}
