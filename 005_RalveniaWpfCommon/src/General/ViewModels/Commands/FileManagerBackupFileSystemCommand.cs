/*
 * Backs up the file system of the selected file manager connection into a zip archive in a folder
 * the user picks. OnBeforeExecution asks for the destination folder and stores it in
 * targetDirectory, which OnExecute reads later, so that prompt has to come first. OnExecute
 * creates a temp folder and passes it to PerformBackup together with a handler that zips it into
 * the destination. It then waits, timing the gap since the last transfer with a stopwatch that
 * every FileTransferred event restarts.
 */
using Ralvenia.Common.Communication.Managers.Files;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Services.Working;
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;

namespace Ralvenia.Wpf.Common.General.ViewModels.Commands
{
    internal class FileManagerBackupFileSystemCommand : BackgroundCommandBase
    {
        private readonly IGeneralPromptService generalPromptService;
        private readonly FileManager fileManager;
        private readonly IWorkingSource workingSource;
        /// <summary>
        /// Destination folder from the prompt. It is read inside the completion handler, so it
        /// holds whatever the latest OnBeforeExecution stored.
        /// </summary>
        private string targetDirectory;

        public FileManagerBackupFileSystemCommand(ILogService logService, IGeneralPromptService generalPromptService, FileManager fileManager, IWorkingSource workingSource) : base(logService)
        {
            this.generalPromptService = generalPromptService;
            this.fileManager = fileManager;
            this.workingSource = workingSource;
        }

        /// <summary>
        /// Disabled while other work runs, and when no selected connection exists or it is not
        /// active.
        /// </summary>
        protected override bool OnCanExecute()
        {
            if (workingSource.IsRunning)
            {
                return false;
            }
            IFileManagerConnection connection = fileManager.SelectedConnection;
            return (connection != null) 
                && connection.IsActive;
        }

        protected override bool OnBeforeExecution()
        {
            if (!generalPromptService.SelectDirectory("CALVOBEX_FileManager_BackupFolderSelect_Title", out targetDirectory))
            {
                return false;
            }
            return base.OnBeforeExecution();
        }
        protected override void OnExecute()
        {
            string tempFolder = FileUtils.CreateTempFolder();
            Stopwatch timoutStopwatch = Stopwatch.StartNew();
            // Each transferred file restarts the stopwatch, so the wait below measures time since
            // the last transfer rather than total time.
            EventHandler<FileTransferEventArguments> fileTransfered = (sender, e) => timoutStopwatch.Restart();
            try
            {
                Action completeHandler = () =>
                {
                    string timeStamp = DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss");
                    // The archive name is the connection name, an underscore, the local time as
                    // year-month-day_hour-minute-second, and .zip. The connection name is read
                    // from SelectedConnection when the handler runs.
                    string fileName = $"{fileManager.SelectedConnection.ConnectionName}_{timeStamp}.zip";
                    string archiveFile = Path.Combine(targetDirectory, fileName);
                    ZipFile.CreateFromDirectory(tempFolder, archiveFile);
                };
                fileManager.FileTransferred += fileTransfered;
                fileManager.PerformBackup(tempFolder, completeHandler);
                // The condition is met when the manager stops background work or when 120,000 ms
                // (two minutes) pass with no file transferred.
                Wait(() => !fileManager.IsBackgroundExecuting || (timoutStopwatch.ElapsedMilliseconds > 120_000), int.MaxValue);
            }
            finally
            {
                // Stop listening FileTransfered event
                fileManager.FileTransferred -= fileTransfered;
                // Clean up temporary files
                FileUtils.DeleteFile(tempFolder);
            }
        }
    }
}
