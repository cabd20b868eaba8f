using System.Collections.Generic;
using System.IO;

using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Protocols.Ftp;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Common.Communication.Managers.Files
{
	/// <summary>
	/// Implementation of <see cref="IFileManagerConnection"/> for dealing with GPL server.
	/// </summary>
	public class GplFileManagerConnection : FileManagerConnectionBase
	{
		#region Private Fields

		private readonly ControllerHelper controllerHelper;

		#endregion

		#region Protected Properties

		/// <summary>
		/// Gets the client connection used to talk to the FTP server.
		/// </summary>
		protected override IFtpClient Client
		{
			get { return controllerHelper.FileSystem; }
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets a value that indicates the connection is active.
		/// </summary>
		public override bool IsActive
		{
			get { return controllerHelper.IsActive; }
		}

		/// <summary>
		/// Gets the IP Address associated with the connection.
		/// </summary>
		public override string IPAddress
		{
			get { return controllerHelper.Address; }
		}

		#endregion Public Properties

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="GplFileManagerConnection"/> class.
		/// </summary>
		/// <param name="languageService">
		/// The language service used for translating.
		/// </param>
		/// <param name="name">
		/// The name of the connection.
		/// </param>
		/// <param name="controllerHelper">
		/// The controller helper used to monitor connection state.
		/// </param>
		public GplFileManagerConnection(
			ILanguageService languageService,
			string name,
			ControllerHelper controllerHelper)
			: base(languageService, name)
		{
			this.controllerHelper = controllerHelper;
			// The subscription lives as long as this object and is removed in Dispose, so a
			// disposed connection no longer raises ConnectionStateChanged.
			this.controllerHelper.ConnectionStateChanged += Controller_ConnectionStateChanged;
		}

		#endregion Constructors

		#region Public Methods

		/// <summary>
		/// Performs a backup of the current connection to the specified path.
		/// </summary>
		/// <param name="destinationPath">
		/// The destination of the backup.
		/// </param>
		public override void PerformBackup(string destinationPath)
		{
			// Each controller folder goes into a subfolder of the same name, e.g. /flash/pv/ ends
			// up in destinationPath\pv.
			string projects = Path.Combine(destinationPath, "projects");
			string config = Path.Combine(destinationPath, "config");
			string pv = Path.Combine(destinationPath, "pv");
			string sys = Path.Combine(destinationPath, "sys");

			// The folders are copied one after another in this order; if one fails, the following
			// ones and the manifest are skipped.
			TransferDirectory(@"/flash/projects/", projects, recursive: true);
			TransferDirectory(@"/flash/config/", config, recursive: true);
			TransferDirectory(@"/flash/pv/", pv, recursive: true);
			TransferDirectory(@"/flash/sys/", sys, recursive: true);

			// The manifest is written last, so it is only present when all four folders copied.
			var dictionary = new Dictionary<string, string>()
			{
				{ ContentsIdentifier, ArchiveTag }
			};
			BuildManifest(destinationPath, dictionary);
		}

		#endregion Public Methods

		#region Protected Methods

		/// <summary>
		/// Releases all resources used by this <see cref="GplFileManagerConnection"/> object.
		/// </summary>
		/// <param name="disposing">
		/// if set to <c>true</c> [disposing].
		/// </param>
		/// <remarks>
		/// Call Dispose when you are finished using the <see cref="GplFileManagerConnection"/>.
		/// The Dispose method leaves the <see cref="GplFileManagerConnection"/> in an unusable
		/// state. After calling Dispose, you must release all references to the
		/// <see cref="GplFileManagerConnection"/> so the garbage collector can reclaim the memory
		/// that the <see cref="GplFileManagerConnection"/> was occupying.
		/// </remarks>
		protected override void Dispose(bool disposing)
		{
			// Only detaches the helper's event; the helper itself is not disposed here.
			controllerHelper.ConnectionStateChanged -= Controller_ConnectionStateChanged;
		}

		#endregion Protected Methods

		#region Private Methods

		/// <summary>
		/// The connected flag is not used; listeners read IsActive instead.
		/// </summary>
		private void Controller_ConnectionStateChanged(bool isConnected)
		{
			OnConnectionStateChanged();
		}

		#endregion Private Methods
	}
}
