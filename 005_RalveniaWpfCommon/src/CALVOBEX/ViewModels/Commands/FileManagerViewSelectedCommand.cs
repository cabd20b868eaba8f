/*
 * Opens the selected remote file in an editor. It downloads the file into a temp folder, reads it
 * as text and deletes the folder. It then passes a FileDocumentData holding the connection, entry,
 * remote path and contents to viewAction. The command is enabled only when no other work runs and
 * an active connection has a file, not a folder, selected.
 */
using System;
using System.IO;

using Ralvenia.Common.Communication.Managers.Files;
using Ralvenia.Common.Communication.Protocols.Ftp;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
	internal class FileManagerViewSelectedCommand : BackgroundCommandBase
	{
		private readonly FileManager fileManager;
		private readonly Func<bool> getIsRunning;
		private readonly Action<FileDocumentData> viewAction;

		public FileManagerViewSelectedCommand(ILogService logService, FileManager fileManager, Func<bool> getIsRunning, Action<FileDocumentData> viewAction) : base(logService)
		{
			this.fileManager = fileManager;
			this.getIsRunning = getIsRunning;
			this.viewAction = viewAction;
		}

		protected override bool OnCanExecute()
		{
			// --------------------------------------------------------
			// Check For Background Operation
			// --------------------------------------------------------
			if(this.getIsRunning())
			{
				return false;
			}

			// --------------------------------------------------------
			// Determine Whether Valid Selection was Made
			// --------------------------------------------------------
			var connection = this.fileManager.SelectedConnection;

			if(connection is null || connection.IsActive == false)
			{
				return false;
			}

			// --------------------------------------------------------
			// Determine Whether it's a File
			// --------------------------------------------------------
			return connection.SelectedEntry?.IsFile == true;
		}

		protected override void OnExecute()
		{
			// --------------------------------------------------------
			// Get Selected File
			// --------------------------------------------------------
			var connection = this.fileManager.SelectedConnection;

			// The selection is checked again because it can change after OnCanExecute ran. A
			// missing connection, or an entry that is absent or not a file, ends the command
			// silently.
			if (connection is null)
			{
				return;
			}

			DirectoryEntry entry = connection.SelectedEntry;

			if (entry is null || entry.IsFile == false)
			{
				return;
			}

			string filePath = connection.GetPath(entry);
			string fileContents = null;

			// --------------------------------------------------------
			// Transfer File
			// --------------------------------------------------------

			// We need to download the file and open it in the Editor
			string targetFolder = FileUtils.CreateTempFolder();

			try
			{
				// The local copy is expected under the entry's own name inside targetFolder. If it
				// is not there when the wait (limit 15000) ends, ReadAllText throws; the folder is
				// still deleted and viewAction is never called.
				this.fileManager.TransferFile(entry, targetFolder);

				this.WaitCondition(() => this.fileManager.IsBackgroundExecuting == false, 15000);
				
				// Read File Contents
				fileContents = File.ReadAllText(Path.Combine(targetFolder, entry.EntryName));
			}
			finally
			{
				FileUtils.DeleteDirectory(targetFolder);
			}

			// The contents are already held in memory, so building the document after the temp
			// folder is deleted loses nothing.
			var document = new FileDocumentData(connection, entry, filePath, fileContents);

			// --------------------------------------------------------
			// Open Document
			// --------------------------------------------------------
			this.viewAction(document);
		}
	}
}
