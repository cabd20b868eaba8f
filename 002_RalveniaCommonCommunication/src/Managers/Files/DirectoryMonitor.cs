using System;
using System.Collections.Generic;
using System.Linq;
using Ralvenia.Common.Communication.Protocols.Ftp;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Managers.Files
{
    /// <summary>
    /// Watches folders of the vision server over FTP while enabled: each poll lists the folders
    /// and reports files that appeared or went away, and the file count of a folder that changed.
    /// </summary>
    public class DirectoryMonitor : ManagerBase, IDirectoryMonitor
    {
        /// <summary>Poll period (ms).</summary>
        private const int PollInterval = 1000;

        /// <summary>FTP account of the vision server.</summary>
        private const string UserName = "Ralvenia";
        private const string Password = "<ftp-password>";

        /// <summary>
        /// Guards known between Poll and readers of Files.
        /// </summary>
        private readonly object lockObject = new object();
        private readonly BackgroundMonitor monitor;
        /// <summary>
        /// Maps each folder to its file names at the last poll.
        /// </summary>
        private readonly Dictionary<string, string[]> known = new Dictionary<string, string[]>();
        private FtpClient client;

        public event Action<string, DirectoryEntry, IFtpClient> NewFileDetected;
        public event Action<string, int> FileCountChanged;
        public event Action<string, string> FileRemoved;

        public string Address { get; set; }

        public string[] Folders { get; set; } = new string[0];

        /// <summary>Every known file, as folder + name.</summary>
        public string[] Files
        {
            get
            {
                lock (this.lockObject)
                {
                    return this.known.SelectMany(k => k.Value.Select(f => k.Key + f)).ToArray();
                }
            }
        }

        public DirectoryMonitor(ILanguageService languageService, ILogService logService)
            : base(languageService, logService, nameof(DirectoryMonitor))
        {
            this.monitor = new BackgroundMonitor(logService, this.Poll);
            this.monitor.Interval = PollInterval;
        }

        /// <summary>Deletes a file (folder + name) on the server.</summary>
        public void DeleteFile(string fileName)
        {
            this.BeginInvoke(() => this.Client().RemoveFile(fileName));
        }

        protected override void OnEnable()
        {
            lock (this.lockObject)
            {
                // Cleared on enable, so the first poll reports every existing file as new.
                this.known.Clear();
            }
            this.monitor.Start();
        }

        protected override void OnDisable()
        {
            this.monitor.Stop();
            // Dropped so the next enable connects anew, with the Address current then.
            this.client?.Disconnect();
            this.client = null;
        }

        private FtpClient Client()
        {
            // Created on first use with the Address at that moment. A later change of Address
            // takes effect only after a disable.
            return this.client ??= new FtpClient(this.Address, UserName, Password);
        }

        private void Poll()
        {
            try
            {
                var ftp = this.Client();
                foreach (string folder in this.Folders)
                {
                    // Only files are watched; sub folders are ignored.
                    DirectoryEntry[] entries = ftp.GetDirectories(folder).Where(e => e.IsFile).ToArray();
                    string[] names = entries.Select(e => e.EntryName).ToArray();
                    string[] before;
                    lock (this.lockObject)
                    {
                        this.known.TryGetValue(folder, out before);
                        // Stored before the events are raised, so a handler reading Files already
                        // sees the new list.
                        this.known[folder] = names;
                    }

                    before = before ?? new string[0];
                    foreach (var entry in entries.Where(e => !before.Contains(e.EntryName)))
                        this.NewFileDetected?.Invoke(folder, entry, ftp);
                    foreach (string removed in before.Where(b => !names.Contains(b)))
                        this.FileRemoved?.Invoke(folder, removed);
                    // Only the count is compared. If one file replaces another, the count stays
                    // the same and no count event is raised.
                    if (before.Length != names.Length)
                        this.FileCountChanged?.Invoke(folder, names.Length);
                }
            }
            catch (Exception ex)
            {
                // Any failure ends this poll. Folders after the failing one wait for the next
                // poll, and nothing is rethrown.
                this.LogException(ex);
                this.OnErrorDetected(ex);
            }
        }
    }
}
