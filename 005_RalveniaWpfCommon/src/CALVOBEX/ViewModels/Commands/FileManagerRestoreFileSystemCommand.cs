/*
 * Restores the selected connection's file system from a zip backup the user picks.
 * OnBeforeExecution asks for the .zip and keeps its path in archiveFile. OnExecute gives the file
 * manager a fresh temp folder plus a callback that extracts the archive into it, and listens for
 * ErrorDetected and FileTransferred while the manager works; it then deletes the temp folder. A
 * restore-complete notice is posted to the UI dispatcher only if no error event arrived. Besides
 * an active connection, the command also needs the connection to report CanRestore.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows;

using Ralvenia.Common.Communication.Managers.Files;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
	internal class FileManagerRestoreFileSystemCommand : BackgroundCommandBase
	{
		private readonly IGDSPromptService calvoBexPromptService;
		private readonly FileManager fileManager;
		private readonly Func<bool> getIsRunning;

		/// <summary>
		/// Filled from the file prompt with the first chosen path. FirstOrDefault leaves it null
		/// when the prompt returns an empty array, and OnExecute then rejects it through
		/// File.Exists.
		/// </summary>
		private string archiveFile;

		public FileManagerRestoreFileSystemCommand(ILogService logService, IGDSPromptService calvoBexPromptService, FileManager fileManager, Func<bool> getIsRunning) : base(logService)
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

			if(connection?.IsActive != true || connection.CanRestore == false)
			{
				return false;
			}

			return true;
		}

		protected override bool OnBeforeExecution()
		{
			// --------------------------------------------------------
			// Local Variables
			// --------------------------------------------------------
			string[] result;

			// --------------------------------------------------------
			// Show Folder Selection UI
			// --------------------------------------------------------
			if (!this.calvoBexPromptService.SelectFile("CALVOBEX_FileManagerRestoreFileSystemCommand_BackupFile_Title", new[] { "CALVOBEX_FileManagerRestoreFileSystemCommand_BackupFile" }, new[] { ".zip" }, ".zip", false, out result))
			{
				return false;
			}

			this.archiveFile = result.FirstOrDefault();

			return base.OnBeforeExecution();
		}

		protected override void OnExecute()
		{
			// The selection can change between the prompt and the background run, so both the
			// connection and the archive are checked again. File.Exists returns false for a null
			// or missing path, so no restore is started in that case.
			if (this.fileManager.SelectedConnection == null || File.Exists(this.archiveFile) == false)
			{
				return;
			}

			// --------------------------------------------------------
			// Local Variables
			// --------------------------------------------------------
			string tempFolder;
			Stopwatch timoutStopwatch;
			bool errorDetected;

			// --------------------------------------------------------
			// Create Temp Folder
			// --------------------------------------------------------
			tempFolder = FileUtils.CreateTempFolder();
			errorDetected = false;

			// Captured local flag: any ErrorDetected event raised while this handler is attached
			// marks the whole restore as failed and suppresses the completion notice.
			void onError(Exception ex)
			{
				errorDetected = true;
			}
			
			// --------------------------------------------------------
			// Wait for Completion
			// --------------------------------------------------------
			timoutStopwatch = Stopwatch.StartNew();

			// Each transfer restarts the stopwatch. The wait below therefore gives up only after
			// 60000 ms (one minute) with no transfer, or as soon as the manager stops
			// background-executing.
			void onFileTransferred(object sender, FileTransferEventArguments e)
			{
				timoutStopwatch.Restart();
			}

			try
			{
				// ----------------------------------------------------
				// Register for Error Detection
				// ----------------------------------------------------
				this.fileManager.ErrorDetected += onError;

				// ----------------------------------------------------
				// Extract Archive
				// ----------------------------------------------------
				void onExtractArchive()
				{
					ZipFile.ExtractToDirectory(this.archiveFile, tempFolder);
				}

				// ----------------------------------------------------
				// Perform Restore
				// ----------------------------------------------------
				this.fileManager.FileTransferred += onFileTransferred;

				// The extraction callback unpacks the chosen archive into the same temp folder
				// that PerformRestore is given to restore from.
				this.fileManager.PerformRestore(tempFolder, onExtractArchive);

				// ----------------------------------------------------
				// Wait For Completion
				// ----------------------------------------------------
				this.Wait(() => this.fileManager.IsBackgroundExecuting == false || timoutStopwatch.ElapsedMilliseconds >= 60000, int.MaxValue);
			}
			finally
			{
				// ----------------------------------------------------
				// Stop Detecting Errors
				// ----------------------------------------------------
				this.fileManager.ErrorDetected -= onError;
				// Both handlers are detached before the temp folder is deleted, so later events
				// from the long-lived file manager no longer reach this run's locals.
				this.fileManager.FileTransferred -= onFileTransferred;

				// ----------------------------------------------------
				// Delete Temp Folder
				// ----------------------------------------------------
				FileUtils.DeleteFile(tempFolder);
			}

			// --------------------------------------------------------
			// Notify Restore Complete
			// --------------------------------------------------------
			if (errorDetected == false)
			{
				// BeginInvoke queues the notice on the application dispatcher's thread and returns
				// at once, so OnExecute does not wait for the user. Only an ErrorDetected event
				// suppresses the notice; how the wait ended plays no part.
				void onRestoreComplete()
				{
					this.calvoBexPromptService.NotifyFileSystemRestoreComplete();
				}

				Application.Current.Dispatcher.BeginInvoke((Action)onRestoreComplete);
			}
		}
	}
}
