using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Common.Communication.Managers.Files
{
	/// <summary>
	/// Manager for dealing with File Servers.
	/// </summary>
	public class FileManager : ManagerBase
	{
		#region Private Fields

		private readonly object lockObject;
		private readonly List<IFileManagerConnection> fileConnections;

		private IFileManagerConnection selectedConnection;

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets the File sources.
		/// </summary>
		public IFileManagerConnection[] FileConnections
		{
			// Returns a copy, so callers can enumerate while connections are added or cleared
			// without the list changing under them.
			get { return fileConnections.ToArray(); }
		}

		/// <summary>
		/// Gets or sets the currently selected connection.
		/// </summary>
		public IFileManagerConnection SelectedConnection
		{
			get { return selectedConnection; }
			set
			{
				// Setting the same connection again does nothing, so no duplicate handler and no
				// extra refresh or notification.
				if (value == selectedConnection)
				{
					return;
				}

				// Unhooks the previous connection before switching, so only the selected
				// connection's SelectedEntry changes are passed on.
				if (selectedConnection != null)
				{
					selectedConnection.PropertyChanged -= SelectedConnection_PropertyChanged;
				}
				selectedConnection = value;
				if (selectedConnection != null)
				{
					selectedConnection.PropertyChanged += SelectedConnection_PropertyChanged;
				}

				// Only an active connection is refreshed; an inactive one is picked up later when
				// its state changes to active.
				if (selectedConnection?.IsActive == true)
				{
					Refresh();
				}

				OnPropertyChanged(nameof(SelectedConnection));
			}
		}

		#endregion Public Properties

		/// <summary>
		/// Occurs when a file transfer has completed for the selected file manager.
		/// </summary>
		public event EventHandler<FileTransferEventArguments> FileTransferred;

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="FileManager"/> class.
		/// </summary>
		/// <param name="languageService">
		/// The language service used for translating.
		/// </param>
		/// <param name="logService">
		/// The log service used for logging.
		/// </param>
		public FileManager(
			ILanguageService languageService,
			ILogService logService)
			: base(
				languageService,
				logService,
				managerName: "FileManager",
				enableQueue: true)
		{
			lockObject = new object();
			fileConnections = new List<IFileManagerConnection>();
		}

		#endregion Constructors

		#region Public Methods

		/// <summary>
		/// Called when this instance is enabled.
		/// </summary>
		protected override void OnEnable()
		{
			InitializeSources();
			base.OnEnable();
		}

		/// <summary>
		/// Called when this instance is disabled.
		/// </summary>
		protected override void OnDisable()
		{
			ClearAllSources();
			base.OnDisable();
		}

		/// <summary>
		/// Adds a connection to the list of existing connections.
		/// </summary>
		/// <param name="connection">
		/// The connection to add.
		/// </param>
		public void AddConnection(IFileManagerConnection connection)
		{
			// The connection is hooked after it has been added to the list, outside the lock.
			lock (lockObject)
			{
				fileConnections.Add(connection);
			}
			connection.ConnectionStateChanged += Connection_ConnectionStateChanged;

			// The first connection added becomes the selected one; later ones stay in the list
			// until selected explicitly.
			if (SelectedConnection == null)
			{
				SelectedConnection = connection;
				// Navigates to the root only while enabled; otherwise OnEnable navigates when the
				// manager is enabled.
				if (IsEnabled && connection.IsActive)
				{
					Navigate("/");
				}
			}
		}

		/// <summary>
		/// Navigates to the specified folder.
		/// </summary>
		/// <param name="folder">
		/// The folder to navigate to.
		/// </param>
		public void Navigate(string folder)
		{
			// Captures the selection now, so the queued operation acts on this connection even if
			// the selection changes before it runs.
			IFileManagerConnection connection = SelectedConnection;
			if (connection == null)
				return;

			void Operation()
			{
				connection.Navigate(folder);
			};
			BeginInvoke(Operation);
		}

		/// <summary>
		/// Navigates to the currently selected folder.
		/// </summary>
		public void NavigateToSelected()
		{
			IFileManagerConnection connection = SelectedConnection;
			if (connection == null)
				return;

			void Operation()
			{
				connection.NavigateToSelected();
			};
			BeginInvoke(Operation);
		}

		/// <summary>
		/// Navigates to the parent folder of the current one.
		/// </summary>
		public void NavigateToParent()
		{
			IFileManagerConnection connection = SelectedConnection;
			// Does nothing at the root, so the parent of "/" is never requested.
			if (connection == null || connection.IsRootFolder)
				return;

			string folder = GetParentFolder(connection.Folder);
			void Operation()
			{
				connection.Navigate(folder);
			};
			BeginInvoke(Operation);
		}

		/// <summary>
		/// Refreshes the current folder.
		/// </summary>
		public void Refresh()
		{
			IFileManagerConnection connection = SelectedConnection;
			if (connection == null)
				return;

			void Operation()
			{
				connection.Refresh();
			};
			BeginInvoke(Operation);
		}

		/// <summary>
		/// Transfers the specified file to the specified path.
		/// </summary>
		/// <param name="file">
		/// The file to transfer.
		/// </param>
		/// <param name="destinationPath">
		/// The destination of the file transfer.
		/// </param>
		public void TransferFile(Protocols.Ftp.DirectoryEntry file, string destinationPath)
		{
			IFileManagerConnection connection = SelectedConnection;
			if (connection == null)
				return;

			void Operation()
			{
				// The handler is attached only while this operation runs and is always removed in
				// finally, even on failure, so events are never relayed twice or after the work
				// ends.
				try
				{
					connection.FileTransferred += OnFileTransferred;
					connection.TransferFile(file, destinationPath);
				}
				finally
				{
					connection.FileTransferred -= OnFileTransferred;
				}
			};
			BeginInvoke(Operation);
		}

		/// <summary>
		/// Transfers the current directory to another location.
		/// </summary>
		/// <param name="destinationPath">
		/// The destination of the transfer.
		/// </param>
		/// <param name="recursive">
		/// True if file subdirectory content also.
		/// </param>
		public void TransferDirectory(string destinationPath, bool recursive)
		{
			IFileManagerConnection connection = SelectedConnection;
			if (connection == null)
				return;

			void Operation()
			{
				try
				{
					connection.FileTransferred += OnFileTransferred;
					connection.TransferDirectory(destinationPath, recursive);
				}
				finally
				{
					connection.FileTransferred -= OnFileTransferred;
				}
			};
			BeginInvoke(Operation);
		}

		/// <summary>
		/// Performs a backup of the current connection to the specified path.
		/// </summary>
		/// <param name="destinationPath">
		/// The destination of the backup.
		/// </param>
		/// <param name="postBackupAction">
		/// An action to perform once the backup is complete.
		/// </param>
		public void PerformBackup(string destinationPath, Action postBackupAction = null)
		{
			IFileManagerConnection connection = SelectedConnection;
			if (connection == null)
				return;

			void Operation()
			{
				try
				{
					connection.FileTransferred += OnFileTransferred;
					connection.PerformBackup(destinationPath);
					// Runs only if the backup returns without throwing.
					postBackupAction?.Invoke();
				}
				finally
				{
					connection.FileTransferred -= OnFileTransferred;
				}
			};
			BeginInvoke(Operation);
		}

		/// <summary>
		/// Performs a restore of the current connection with the specified path.
		/// </summary>
		/// <param name="archivePath">
		/// The path containing the archive to be restored.
		/// </param>
		/// <param name="preRestoreAction">
		/// An action to perform before the restore is started.
		/// </param>
		public void PerformRestore(string archivePath, Action preRestoreAction = null)
		{
			IFileManagerConnection connection = SelectedConnection;
			if (connection == null)
				return;

			// Checked on the calling thread, so an unsupported restore throws to the caller
			// instead of failing in the background.
			if (!connection.CanRestore)
			{
				throw new InvalidOperationException(Translate("Common_FileManager_RestoreNotSupported"));
			}

			void Operation()
			{
				try
				{
					connection.FileTransferred += OnFileTransferred;
					// Runs before any restore transfer starts; if it throws, no restore is
					// attempted.
					preRestoreAction?.Invoke();
					connection.PerformRestore(archivePath);
					// Reloads the listing so the view shows the restored files.
					connection.Refresh();
				}
				finally
				{
					connection.FileTransferred -= OnFileTransferred;
				}
			};
			BeginInvoke(Operation);
		}

		#endregion Public Methods

		#region Private Methods

		private void InitializeSources()
		{
			if (SelectedConnection?.IsActive == true)
			{
				Navigate("/");
			}
		}

		private void ClearAllSources()
		{
			// Iterates the snapshot, then clears the list under the lock; every connection is
			// disposed, and handlers are detached before disposal.
			foreach (IFileManagerConnection value in FileConnections)
			{
				value.ConnectionStateChanged -= Connection_ConnectionStateChanged;
				value.Dispose();
			}
			lock (lockObject)
			{
				fileConnections.Clear();
			}

			// Clearing the selection also detaches its PropertyChanged handler through the setter.
			SelectedConnection = null;
			OnPropertyChanged(nameof(FileConnections));
		}

		/// <summary>
		/// Trims one trailing slash, then cuts at the last one, e.g. "/flash/pv/" gives "/flash",
		/// "/flash" gives "/" and "name" with no slash gives "/".
		/// </summary>
		private string GetParentFolder(string folder)
		{
			if (folder.EndsWith("/"))
			{
				folder = folder.Substring(0, folder.Length - 1);
			}
			int lastIndex = folder.LastIndexOf("/");
			if (lastIndex == -1)
			{
				return "/";
			}
			folder = folder.Substring(0, lastIndex);
			// A folder directly under the root leaves an empty string, which is mapped back to
			// "/".
			if (string.IsNullOrEmpty(folder))
			{
				folder = "/";
			}
			return folder;
		}

		private void Connection_ConnectionStateChanged(object sender, EventArgs e)
		{
			IFileManagerConnection source = sender as IFileManagerConnection;
			// State changes of connections that are not selected are ignored.
			if (source != SelectedConnection)
				return;

			// A connection that becomes active opens at the root; the property notification is
			// raised either way so bindings re-read its state.
			if (source.IsActive)
			{
				Navigate("/");
			}
			OnPropertyChanged(nameof(SelectedConnection));
		}

		private void OnFileTransferred(object sender, FileTransferEventArguments args)
		{
			FileTransferred?.Invoke(sender, args);
		}

		private void SelectedConnection_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Only SelectedEntry is relayed, under the same property name as on the connection.
			if (e.PropertyName == "SelectedEntry")
			{
				OnPropertyChanged(e.PropertyName);
			}
		}

		#endregion Private Methods
	}
}
