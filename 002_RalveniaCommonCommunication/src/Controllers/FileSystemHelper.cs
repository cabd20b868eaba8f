/*
 * Forwards every file and folder operation to an FTP client obtained from a factory at the moment
 * of each call. No client is held between calls, so each operation uses whatever the factory
 * currently returns. When the factory yields null, the operation fails with
 * InvalidOperationException before the client is used.
 */
namespace Ralvenia.Common.Communication.Controllers
{
	using Protocols.Ftp;

	using System;

	public class FileSystemHelper : IFtpClient
	{
		/// <summary>
		/// Called once per operation; a null result is turned into an exception by CheckConnected.
		/// </summary>
		private readonly Func<FtpClient> ftpClientFactory;

		internal FileSystemHelper(Func<FtpClient> ftpClientFactory)
		{
			this.ftpClientFactory = ftpClientFactory;
		}

		public void AddFolder(string folderName)
		{
			var client = this.CheckConnected();
			
			client.AddFolder(folderName);
		}

		public bool DoesFolderExist(string folderName)
		{
			var client = this.CheckConnected();

			return client.DoesFolderExist(folderName);
		}

		public DirectoryEntry[] GetDirectories(string Path)
		{
			var client = this.CheckConnected();

			return client.GetDirectories(Path);
		}

		public void GetFile(string filePath, string destinationFile)
		{
			var client = this.CheckConnected();

			client.GetFile(filePath, destinationFile);
		}

		public string GetFileContents(string filePath)
		{
			var client = this.CheckConnected();

			return client.GetFileContents(filePath);
		}

		public void PutFile(string sourceFile, string filePath, string fileName)
		{
			var client = this.CheckConnected();

			client.PutFile(sourceFile, filePath, fileName);
		}

		public void PutFileContents(string filePath, string fileName, string fileData)
		{
			var client = this.CheckConnected();

			client.PutFileContents(filePath, fileName, fileData);
		}

		public void RemoveFile(string filePath)
		{
			var client = this.CheckConnected();

			client.RemoveFile(filePath);
		}

		/// <summary>
		/// removeFiles is passed through unchanged, and its default of false applies when callers
		/// omit it.
		/// </summary>
		public void RemoveFolder(string folderName, bool removeFiles = false)
		{
			var client = this.CheckConnected();

			client.RemoveFolder(folderName, removeFiles);
		}
	
		/// <summary>
		/// Only checks that the factory returned a client; the exception it throws carries no
		/// message.
		/// </summary>
		private FtpClient CheckConnected()
		{
			var client = this.ftpClientFactory();

			if (client == null)
				throw new InvalidOperationException();

			return client;
		}


	}
}
