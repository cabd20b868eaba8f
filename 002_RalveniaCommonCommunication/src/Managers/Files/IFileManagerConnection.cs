/*
 * Declares a disposable, property-notifying connection that browses a remote folder, exposes its
 * entries and one selected entry, and transfers, backs up and restores files.
 */
using Ralvenia.Common.Communication.Protocols.Ftp;
using System;
using System.ComponentModel;

namespace Ralvenia.Common.Communication.Managers.Files
{
    public interface IFileManagerConnection : IDisposable, INotifyPropertyChanged
    {
        event EventHandler<EventArgs> ConnectionStateChanged;

        event EventHandler<FileTransferEventArguments> FileTransferred;

        bool IsActive { get; }
        string ConnectionName { get; }
        string IPAddress { get; }
        string Folder { get; }
        bool IsRootFolder { get; }

        DirectoryEntry[] Directories { get; }

        DirectoryEntry[] Files { get; }

        DirectoryEntry[] Entries { get; }

        /// <summary>
        /// NavigateToSelected takes no argument, so it works from whatever SelectedEntry holds.
        /// </summary>
        DirectoryEntry SelectedEntry { get; set; }

        bool CanRestore { get; }

        void Navigate(String folder);

        void NavigateToSelected();

        void Refresh();

        void TransferFile(DirectoryEntry file, String destinationPath);

        void TransferDirectory(string destinationPath, bool recursive);

        void PerformBackup(String destinationPath);

        void PerformRestore(String destinationPath);

        /// <summary>
        /// GetPath maps an entry to a path string, the form that Navigate accepts.
        /// </summary>
        String GetPath(DirectoryEntry entry);
    }
}
