using System;

namespace Ralvenia.Common.Communication.Managers.Files
{
	/// <summary>
	/// Event arguments for <see cref="FileManager.FileTransferred"/>.
	/// </summary>
	public class FileTransferEventArguments : EventArgs
	{
		#region Public Properties

		/// <summary>
		/// Gets the source file name.
		/// </summary>
		public string SourceFile { get; private set; }

		/// <summary>
		/// Gets the destination file name.
		/// </summary>
		public string DestinationFile { get; private set; }

		#endregion Public Properties

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="FileTransferEventArguments"/> class.
		/// </summary>
		/// <param name="sourceFile">
		/// The source file name.
		/// </param>
		/// <param name="destinationFile">
		/// The destination file name.
		/// </param>
		public FileTransferEventArguments(string sourceFile, string destinationFile)
		{
			// Stored exactly as given, with no null or path checks.
			SourceFile = sourceFile;
			DestinationFile = destinationFile;
		}

		#endregion Constructors
	}
}
