/*
 * Opens the folder selected in the file manager. It is enabled only when no other work runs, the
 * selected connection exists and is active, and its selected entry is a directory. A missing entry
 * yields false through the null-conditional check.
 */
using System;

using Ralvenia.Common.Communication.Managers.Files;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
	internal class NavigateToSelectedFolderCommand : CommandBase
	{
		private readonly FileManager fileManager;
		private readonly Func<bool> getIsRunning;

		public NavigateToSelectedFolderCommand(FileManager fileManager, Func<bool> getIsRunning)
		{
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

			if(connection is null || connection.IsActive == false)
			{
				return false;
			}

			// --------------------------------------------------------
			// Determine Whether Selected is Directory
			// --------------------------------------------------------
			var selectedFolder = connection.SelectedEntry;

			return selectedFolder?.IsDirectory == true;
		}

		protected override void OnExecute()
		{
			// NavigateToSelected is called without repeating the checks, so it relies on the state
			// that OnCanExecute last saw.
			this.fileManager.NavigateToSelected();
		}
	}
}
