/*
 * Restores the selected connection's file system from a zip archive the user picks.
 * OnBeforeExecution stores the first chosen file in archiveFile. OnExecute passes a fresh temp
 * folder to PerformRestore together with a handler that extracts the archive into it, then waits
 * using the same idle stopwatch as the backup command but with a 60,000 ms limit. An ErrorDetected
 * subscription records any reported error, and the completion notice is shown only when none was
 * seen.
 */
using Ralvenia.Common.Communication.Managers.Files;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Helpers;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Services.Working;
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows;

namespace Ralvenia.Wpf.Common.General.ViewModels.Commands
{
    internal class FileManagerRestoreFileSystemCommand : BackgroundCommandBase
    {
        private readonly IGeneralPromptService generalPromptService;
        private readonly FileManager fileManager;
        private readonly IWorkingSource workingSource;
        private string archiveFile;

        public FileManagerRestoreFileSystemCommand(ILogService logService, IGeneralPromptService generalPromptService, FileManager fileManager, IWorkingSource workingSource) : base(logService)
        {
            this.generalPromptService = generalPromptService;
            this.fileManager = fileManager;
            this.workingSource = workingSource;
        }

        protected override bool OnCanExecute()
        {
            if (workingSource.IsRunning)
            {
                return false;
            }
            IFileManagerConnection connection = fileManager.SelectedConnection;
            // Besides being selected and active, the connection must report CanRestore.
            return (connection != null)
                && connection.IsActive
                && connection.CanRestore;
        }

        protected override bool OnBeforeExecution()
        {
            if (!generalPromptService.SelectFile("CALVOBEX_FileManagerRestoreFileSystemCommand_BackupFile_Title", new string[] { "CALVOBEX_FileManagerRestoreFileSystemCommand_BackupFile" }, new string[] { ".zip" }, ".zip", false, out var file))
            {
                return false;
            }
            // Keeps the first chosen path. FirstOrDefault yields null for an empty selection, and
            // the File.Exists check in OnExecute then rejects it.
            archiveFile = file.FirstOrDefault();
            return base.OnBeforeExecution();
        }

        protected override void OnExecute()
        {
            // File.Exists returns false for a null or missing path, so in either case the command
            // ends without touching the file manager.
            if ((fileManager.SelectedConnection == null)
                || !File.Exists(archiveFile))
            {
                return;
            }
            string tempFolder = FileUtils.CreateTempFolder();
            bool errorDetected = false;
            // Captured local flag. The lambda sets it when the event fires, and it is read after
            // the finally block.
            Action<Exception> errorDetectedHandler = ex => errorDetected = true;
            Stopwatch timoutStopwatch = Stopwatch.StartNew();
            EventHandler<FileTransferEventArguments> fileTransfered = (sender, e) => timoutStopwatch.Restart();
            // Subscribed before the try block so that the finally block always removes it again.
            fileManager.ErrorDetected += errorDetectedHandler;
            try
            {
                // When invoked, unpacks the chosen archive into the temp folder that was handed to
                // PerformRestore.
                Action completeHandler = () => ZipFile.ExtractToDirectory(archiveFile, tempFolder);
                fileManager.FileTransferred += fileTransfered;
                fileManager.PerformRestore(tempFolder, completeHandler);
                // Met when background work stops or when 60,000 ms pass without a FileTransferred
                // event restarting the stopwatch.
                Wait(() => !fileManager.IsBackgroundExecuting || (timoutStopwatch.ElapsedMilliseconds > 60_000), int.MaxValue);
            }
            finally
            {
                fileManager.ErrorDetected -= errorDetectedHandler;
                // Stop listening FileTransfered event
                fileManager.FileTransferred -= fileTransfered;
                // Clean up temporary files
                FileUtils.DeleteFile(tempFolder);
            }
            // Without a reported error, the completion notice is queued through SafeBeginInvoke on
            // the application dispatcher rather than shown from this thread.
            if (!errorDetected)
            {
                Action notifyHandler = () => generalPromptService.NotifyFileSystemRestoreComplete();
                Application.Current.Dispatcher.SafeBeginInvoke(notifyHandler);
            }
        }
    }
}
