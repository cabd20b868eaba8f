/*
 * Opens the selected remote file for viewing. It copies the entry into a temp folder, reads it as
 * text, and hands a FileDocumentData holding the connection, entry, remote path and text to the
 * viewAction callback. The temp folder is removed in a finally block whether or not the read
 * succeeds.
 */
using Ralvenia.Common.Communication.Managers.Files;
using Ralvenia.Common.Communication.Protocols.Ftp;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.General.ViewModels.Editors;
using Ralvenia.Wpf.Common.Resources.Services.Working;
using System;
using System.IO;

namespace Ralvenia.Wpf.Common.General.ViewModels.Commands
{
    internal class FileManagerViewSelectedCommand : BackgroundCommandBase
    {
        private readonly FileManager fileManager;
        private readonly IWorkingSource workingSource;
        private readonly Action<FileDocumentData> viewAction;

        public FileManagerViewSelectedCommand(ILogService logService, FileManager fileManager, IWorkingSource workingSource, Action<FileDocumentData> viewAction) : base(logService)
        {
            this.fileManager = fileManager;
            this.workingSource = workingSource;
            this.viewAction = viewAction;
        }

        protected override bool OnCanExecute()
        {
            if (workingSource.IsRunning)
            {
                return false;
            }
            IFileManagerConnection connection = fileManager.SelectedConnection;
            if ((connection == null)
                || !connection.IsActive)
            {
                return false;
            }
            // Only a selected entry that is a file qualifies; a null entry makes the comparison
            // false.
            return (connection.SelectedEntry?.IsFile == true);
        }

        protected override void OnExecute()
        {
            IFileManagerConnection connection = fileManager.SelectedConnection;
            // Connection and entry are checked again because they are read afresh at execution
            // time.
            if (connection == null)
            {
                return;
            }
            DirectoryEntry entry = connection.SelectedEntry;
            if ((entry == null) || !entry.IsFile)
            {
                return;
            }
            string pathForEntry = connection.GetPath(entry);
            string text = null;
            string tempFolder = FileUtils.CreateTempFolder();
            try
            {
                fileManager.TransferFile(entry, tempFolder);
                // Waits for background work to stop, passing 15,000 ms as the limit, before
                // reading the local copy named after the entry.
                WaitCondition(() => !fileManager.IsBackgroundExecuting, 15_000);
                text = File.ReadAllText(Path.Combine(tempFolder, entry.EntryName));
            }
            finally
            {
                // This still runs if the read throws; the exception then skips the viewAction call
                // below.
                FileUtils.DeleteDirectory(tempFolder);
            }
            FileDocumentData data = new FileDocumentData(connection, entry, pathForEntry, text);
            viewAction.Invoke(data);
        }
    }
}
