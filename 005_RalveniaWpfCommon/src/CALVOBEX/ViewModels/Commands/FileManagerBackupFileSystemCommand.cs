/*
 * Backs up the file system of the file manager's selected connection into a zip archive in a
 * folder the user picks. OnBeforeExecution asks for the folder and keeps it in targetDirectory for
 * OnExecute. OnExecute has the file manager copy into a fresh temp folder, zips that folder from a
 * callback, then waits until the manager is idle or stalls. The command stays disabled while
 * getIsRunning reports other work or the connection is missing or inactive.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;

using Ralvenia.Common.Communication.Managers.Files;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
	internal class FileManagerBackupFileSystemCommand : BackgroundCommandBase
	{
		private readonly IGDSPromptService calvoBexPromptService;
		private readonly FileManager fileManager;
		private readonly Func<bool> getIsRunning;

		/// <summary>
		/// Set by the folder prompt in OnBeforeExecution and read later by the archive callback
		/// inside OnExecute; it holds a chosen folder only after that prompt returned true.
		/// </summary>
		private string targetDirectory;

		public FileManagerBackupFileSystemCommand(ILogService logService, IGDSPromptService calvoBexPromptService, FileManager fileManager, Func<bool> getIsRunning) : base(logService)
		{
			this.calvoBexPromptService = calvoBexPromptService;
			this.fileManager = fileManager;
			this.getIsRunning = getIsRunning;
		}

		protected override bool OnCanExecute()
		{
			// --------------------------------------------------------
			// Check For Background Execution
			// --------------------------------------------------------
			if(this.getIsRunning())
			{
				return false;
			}

			// --------------------------------------------------------
			// Check For Valid Connection
			// --------------------------------------------------------
			var connection = this.fileManager.SelectedConnection;

			// The null-conditional comparison rejects both a missing connection and an inactive
			// one with a single test.
			if(connection?.IsActive != true)
			{
				return false;
			}

			return true;
		}

		protected override bool OnBeforeExecution()
		{
			// --------------------------------------------------------
			// Show Folder Selection UI
			// --------------------------------------------------------
			if (!this.calvoBexPromptService.SelectDirectory("CALVOBEX_FileManager_BackupFolderSelect_Title", out this.targetDirectory))
			{
				return false;
			}

			return base.OnBeforeExecution();
		}

		protected override void OnExecute()
		{
			// --------------------------------------------------------
			// Local Variables
			// --------------------------------------------------------
			string tempFolder;
			Stopwatch timoutStopwatch;

			// --------------------------------------------------------
			// Create Temp Folder
			// --------------------------------------------------------
			tempFolder = FileUtils.CreateTempFolder();
			
			// --------------------------------------------------------
			// Wait for Completion
			// --------------------------------------------------------
			timoutStopwatch = Stopwatch.StartNew();

			// Every transferred file restarts the stopwatch, so the timeout in the wait below
			// measures time since the last transfer (or since the start), not total backup time.
			void onFileTransferred(object sender, FileTransferEventArguments e)
			{
				timoutStopwatch.Restart();
			}

			try
			{
				// ----------------------------------------------------
				// Compress Archive
				// ----------------------------------------------------
				void onArchiveCreated()
				{
					// The archive name joins the connection name and a second-resolution
					// timestamp. For example, a connection named Cell gives
					// Cell_yyyy-MM-dd_HH-mm-ss.zip with the current values filled in.
					// ZipFile.CreateFromDirectory throws if a file already exists at that path.
					var date = DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss");
					var archiveFile = this.fileManager.SelectedConnection.ConnectionName + "_" + date + ".zip";
					var archivePath = Path.Combine(this.targetDirectory, archiveFile);

					ZipFile.CreateFromDirectory(tempFolder, archivePath);

					return;
				}

				// ----------------------------------------------------
				// Perform Backup
				// ----------------------------------------------------
				this.fileManager.FileTransferred += onFileTransferred;

				// The wait that follows ends once the manager is no longer background-executing,
				// or once more than 120000 ms (two minutes) pass with no transfer.
				this.fileManager.PerformBackup(tempFolder, onArchiveCreated);

				// ----------------------------------------------------
				// Wait For Completion
				// ----------------------------------------------------
				this.Wait(() => this.fileManager.IsBackgroundExecuting == false || timoutStopwatch.ElapsedMilliseconds > 120000, int.MaxValue);
			}
			finally
			{
				// ----------------------------------------------------
				// Delete Temp Folder
				// ----------------------------------------------------
				this.fileManager.FileTransferred -= onFileTransferred;

				FileUtils.DeleteFile(tempFolder);
			}

		}
	}
}
