/*
 * Moves the file manager's view to the parent of the current folder. The command is disabled while
 * getIsRunning reports other work, when there is no active connection, or when the connection is
 * already at its root folder. OnExecute therefore calls NavigateToParent without checking again.
 */
using System;

using Ralvenia.Common.Communication.Managers.Files;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
	internal class NavigateToFolderParentCommand : CommandBase
	{
		private readonly FileManager fileManager;
		private readonly Func<bool> getIsRunning;

		public NavigateToFolderParentCommand(FileManager fileManager, Func<bool> getIsRunning)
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

			// The null test comes first so IsActive is never read on a missing connection.
			if(connection is null || connection.IsActive == false)
			{
				return false;
			}

			// --------------------------------------------------------
			// Check If We're at the Root
			// --------------------------------------------------------
			return connection.IsRootFolder == false;
		}

		protected override void OnExecute()
		{
			this.fileManager.NavigateToParent();
		}
	}
}
