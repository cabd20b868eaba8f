/*
 * Wraps a FluentFTP client to upload, download, list, create and delete remote files and folders.
 * Every public method locks one shared object, so calls from several threads are serialized on the
 * single connection. Most operations first call CheckConnection, which reconnects when the client
 * reports it is not connected, and then run the FTP call through PerformOperationWithRetries,
 * which retries failures after a short pause. String transfers go through temporary local files:
 * PutFileContents writes the text to a temp file and uploads it, and GetFileContents downloads to
 * a temp file and reads it back. The folder helpers build on GetDirectories and rely on the C#
 * lock being re-entrant for their nested calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ralvenia.Common.Core.Util;
using FluentFTP;
using System.Threading;

namespace Ralvenia.Common.Communication.Protocols.Ftp
{
    public class FtpClient : IFtpClient
    {
        private readonly object lockObject;
        private readonly FluentFTP.FtpClient client;
        /// <summary>
        /// Number of extra attempts allowed after the first failure; the default of 3 allows up to
        /// four attempts per operation.
        /// </summary>
        private readonly int retryCount;

        public FtpClient(string address, string userName, string password, int retryCount = 3)
        {
            // Only constructs the client. The connection is opened by CheckConnection on the first
            // operation that needs it.
            this.client = new FluentFTP.FtpClient(address, userName, password);
            this.retryCount = retryCount;
            this.lockObject = new object();
        }

        public DirectoryEntry[] GetDirectories(string Path)
        {
            lock (this.lockObject)
            {
                return this.GetDirectoriesInternal(Path);
            }
        }

        public void PutFileContents(string filePath, string fileName, string fileData)
        {
            lock (this.lockObject)
            {
                this.PutFileContentsInternal(filePath, fileName, fileData);
            }
        }
        public void PutFile(string sourceFile, string filePath, string fileName)
        {
            lock (this.lockObject)
            {
                // The connect is retried separately from the upload, so a failed connect and a
                // failed transfer each get the full retry count.
                this.CheckConnection(true, true);
                Action action = () =>
                {
                    this.PutFileInternal(sourceFile, filePath, fileName);
                };

                this.PerformOperationWithRetries(action);
            }
        }

        public string GetFileContents(string filePath)
        {
            lock (this.lockObject)
            {
                // The temp file keeps the remote file's extension.
                string tempFile = FileUtils.GetTempFile(Path.GetExtension(filePath));
                string returnValue = null;

                try
                {
                    this.GetFile(filePath, tempFile);
                    returnValue = File.ReadAllText(tempFile);
                    //remove the last carriage return to get back the same file size we'd get if the operation were perffomed against the actual file
                    returnValue = returnValue.TrimEnd(new char[] { StringUtils.ToChar("\r"), StringUtils.ToChar("\n") });
                }
                finally
                {
                    // Runs even when the download or the read throws; the exception still
                    // propagates to the caller.
                    FileUtils.DeleteFile(tempFile);
                }
                return returnValue;
            }
        }

        public void GetFile(string filePath, string destinationFile)
        {
            lock (this.lockObject)
            {
                this.CheckConnection(true, false);

                // The existing destination is removed first, so the Resume mode below starts from
                // an empty local file rather than from whatever was there before.
                if (File.Exists(destinationFile))
                {
                    File.Delete(destinationFile);
                }

                Action action = ()=>
                {
                    client.DownloadFile(destinationFile, filePath, FtpLocalExists.Resume);
                };

                this.PerformOperationWithRetries(action);
            }
        }

        public void RemoveFile(string filePath)
        {
            lock (this.lockObject)
            {
                this.CheckConnection(true, true);

                Action action = () =>
                {
                    client.DeleteFile(filePath);
                };

                this.PerformOperationWithRetries(action);
            }
        }

        public void AddFolder(string folderName)
        {
            lock (this.lockObject)
            {
                this.CheckConnection(true, false);

                // Trailing separators are stripped, e.g. "data/logs/" becomes "data/logs". This
                // call runs once and is not passed through the retry loop.
                folderName = folderName.TrimEnd(new char[] { '/', '\\' });
                client.CreateDirectory(folderName);
            }
        }

        public bool DoesFolderExist(string folderName)
        {
            lock (this.lockObject)
            {
                // Only one trailing separator is removed.
                if (folderName.EndsWith("/") || folderName.EndsWith("\\"))
                {
                    folderName = folderName.Substring(0, folderName.Length - 1);
                }

                string parentFolderName = ".";
                string folderNameToCheck = folderName;

                // A forward slash takes priority; a backslash is looked for only when the path
                // contains no forward slash.
                int position = folderName.LastIndexOf("/");
                if (position == -1)
                {
                    position = folderName.LastIndexOf("\\");
                }

                if (position >= 0)
                {
                    // Examples: "/a/b" checks for "b" in "/a"; "/a" checks for "a" in "/", because
                    // position 0 keeps the root; "a" checks for "a" in ".".
                    parentFolderName = position == 0 ? folderName.Substring(0, 1) : folderName.Substring(0, position);
                    folderNameToCheck = folderName.Substring(position + 1);
                }
                
                // Matches any listed entry, file or folder, whose name equals the last segment
                // exactly (ordinal, case-sensitive).
                return this.GetDirectories(parentFolderName).Any(e => e.EntryName == folderNameToCheck);
            }
        }

        public void RemoveFolder(string folderName, bool removeFiles = false)
        {
            lock (this.lockObject)
            {
                this.CheckConnection(true, false);

                // Trimmed so that each joined path below has exactly one separator, e.g. "logs/"
                // with "a.txt" gives "logs/a.txt".
                folderName = folderName.TrimEnd(new char[] { '/', '\\' });

                // Only entries listed as files are removed, one by one and each with its own
                // retries, before the folder itself is deleted.
                if (removeFiles)
                {
                    var directories = this.GetDirectories(folderName);
                    var fileList = directories.Where(e => e.IsFile);
                    foreach (var file in fileList)
                    {
                        string filePath = folderName;
                        if (!folderName.EndsWith("/") && !folderName.EndsWith("\\"))
                        {
                            filePath += "/";
                        }
                        filePath += file.EntryName;
                        this.RemoveFile(filePath);
                    }
                }

                Action action = () =>
                {
                    client.DeleteDirectory(folderName);
                };

                this.PerformOperationWithRetries(action);
            }
        }

        public void Disconnect()
        {
            lock (this.lockObject)
            {
                // Does nothing when the client was never connected or has already dropped the
                // connection.
                if (client?.IsConnected ?? false)
                {
                    client.Disconnect();
                }
            }
        }


        private void PutFileInternal(string sourceFile, string filePath, string fileName)
        {
            string targetFile = Path.Combine(filePath, fileName);

            // Path.Combine uses backslashes on Windows, so the remote path is converted to forward
            // slashes, e.g. "logs\a.txt" becomes "logs/a.txt".
            targetFile = targetFile.Replace("\\", "/"); // convert to Unix-style paths
            // Overwrites any existing remote file, and the final true asks FluentFTP to create any
            // missing remote folders.
            client.UploadFile(sourceFile, targetFile, FtpRemoteExists.Overwrite, true);
        }

        private DirectoryEntry[] GetDirectoriesInternal(string path)
        {
            var entries = new List<DirectoryEntry>();
            CheckConnection(true, false);

            var lstItem = client.GetListing(path);
            foreach (var item in lstItem)
            {
                if (item.Name.Length > 0)
                {
                    string fileName = item.Name;
                    if (fileName == "." || fileName == ".." || fileName.Length <= 0)
                    {
                        continue; // not interested!
                    }
                    var entry = new DirectoryEntry();

                    // Every entry that is not a directory, links included, is recorded as
                    // "rwfile", so IsFile is true for it. Only the name, the type and the modified
                    // time are filled in.
                    if (item.Type == FtpObjectType.Directory)
                    {
                        entry.EntryType = "dir";
                    }
                    else
                    {
                        entry.EntryType = "rwfile";
                    }

                    entry.EntryName = fileName;
                    entry.ModifiedTime = item.RawModified;

                    entries.Add(entry);
                }
            }

            return entries.ToArray();
        }

        private void PutFileContentsInternal(string filePath, string fileName, string fileData)
        {
            // first create a local file to transfer
            string tempFile = FileUtils.GetTempFile(".tmp");
            // Trailing CR/LF is trimmed and WriteLine then adds exactly one line ending, so the
            // uploaded file ends with a single newline; GetFileContents trims it again on the way
            // back.
            using (StreamWriter file = File.CreateText(tempFile))
            {
                // make sure there is only a single cr / lf at the end of the file
                fileData = fileData.TrimEnd(new char[] { StringUtils.ToChar("\r"), StringUtils.ToChar("\n") });
                file.WriteLine(fileData); // strange how WriteLine doesn't call flush...
            }

            try
            {
                // Goes through the public PutFile, re-entering the lock that PutFileContents
                // already holds, to get the connection check and the retries.
                this.PutFile(tempFile, filePath, fileName);
            }
            finally
            {
                FileUtils.DeleteFile(tempFile);
            }
        }
                
        /// <summary>
        /// Connects to the controller with ftp.
        /// </summary>

        private void Connect()
        {
            client.Connect();
        }

        /// <summary>
        /// Checks that ftp connection is still alive, and reconnects if not.
        /// </summary>
        private void CheckConnection(bool usePassive, bool useAscii)
        {
            // Reconnects only when the client reports that it is disconnected; the connect itself
            // is retried like any other operation.
            if (client?.IsConnected == false)
            {
                PerformOperationWithRetries(() => 
                {
                    Connect();
                });
            }
        }
        private void PerformOperationWithRetries(Action action)
        {
            // Each failure increments retry and waits 750 ms before the next attempt; the first
            // failure beyond retryCount rethrows. With retryCount 3 the attempts start at about 0,
            // 0.75, 1.5 and 2.25 s, and the fourth failure is thrown to the caller.
            int retry = 0;

            while (true)
            {
                try
                {
                    action.Invoke();
                    break; // operation succedded
                }
                catch (Exception)
                {
                    retry++;
                    if (retry > this.retryCount)
                    {
                        throw;
                    }
                }

                Thread.Sleep(750);
            }
        }
    }
}
