/*
 * Reloads the current folder of the file manager's selected connection. It is enabled only when
 * getIsRunning reports no other work and that connection exists and is active.
 */
using System;

using Ralvenia.Common.Communication.Managers.Files;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
	internal class RefreshCurrentFolderCommand : CommandBase
	{
		private readonly FileManager fileManager;
		private readonly Func<bool> getIsRunning;

		public RefreshCurrentFolderCommand(FileManager fileManager, Func<bool> getIsRunning)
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

			return true;
		}

		protected override void OnExecute()
		{
			// No further check is made here; the enablement test above is the only guard.
			this.fileManager.Refresh();
		}
	}
}
