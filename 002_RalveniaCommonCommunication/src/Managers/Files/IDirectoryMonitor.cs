/*
 * Declares a monitor, switched by Enable and Disable, over folders at one address, raising events
 * for errors, new files, file counts and removals.
 */
using Ralvenia.Common.Communication.Protocols.Ftp;
using System;

namespace Ralvenia.Common.Communication.Managers.Files
{
    public interface IDirectoryMonitor
    {
        bool IsEnabled { get; }

        string Address { get; set; }

        string[] Folders { get; set; }

        string[] Files { get; }

        event Action<Exception> ErrorDetected;

        /// <summary>
        /// NewFileDetected hands the handler an IFtpClient together with the entry.
        /// </summary>
        event Action<string, DirectoryEntry, IFtpClient> NewFileDetected;

        event Action<string, Int32> FileCountChanged;

        event Action<string, string> FileRemoved;

        void Enable();

        void Disable();

        void DeleteFile(String fileName);
    }
}
