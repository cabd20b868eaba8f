using Ralvenia.Common.Communication.Protocols.Ftp;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Ralvenia.Common.Communication.Managers.Files
{
    /// <summary>
    /// Abstract base class for file manager connection implementations that provides a common foundation
    /// for different connection types. This class handles the common functionality
    /// of navigating directories, transferring files, and backup/restore operations while allowing
    /// derived classes to implement connection-specific protocols and client interactions.
    /// </summary>
    public abstract class FileManagerConnectionBase : NotifierBase, IFileManagerConnection
    {
        #region Constants

        protected const string ManifestFileName = "Manifest.xml";
        protected const int ManifestVersion = 1;

        public const string ArchiveTag = "archive";
        public const string DirectoryTag = "directory";
        public const string ContentsIdentifier = "Contents";
        public const string TagIdentifier = "Tag";
        public const string FolderIdentifier = "Folder";

        #endregion Constants

        #region Fields

        private readonly ILanguageService languageService;
        private readonly object lockObject;
        private readonly List<DirectoryEntry> entryListing;

        private string folder;
        private DirectoryEntry selectedEntry;

        #endregion Fields

        #region Events

        /// <summary>
        /// Occurs when the connection state changes (active/inactive).
        /// </summary>
        public event EventHandler<EventArgs> ConnectionStateChanged;

        /// <summary>
        /// Occurs when a file has been successfully transferred during backup/restore operations.
        /// </summary>
        public event EventHandler<FileTransferEventArguments> FileTransferred;

        #endregion Events

        #region Protected Abstract Properties

        /// <summary>
        /// Gets the underlying communication client used for file operations.
        /// Derived classes must provide their specific client implementation.
        /// </summary>
        protected abstract IFtpClient Client { get; }

        #endregion Protected Abstract Properties

        #region Public Properties

        /// <summary>
        /// Gets the friendly name of the connection for display purposes.
        /// </summary>
        public string ConnectionName { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the connection is currently active and operational.
        /// This property is abstract and must be implemented by derived classes as connection
        /// state determination can vary significantly between different protocols.
        /// </summary>
        public abstract bool IsActive { get; }

        /// <summary>
        /// Gets the current folder/directory path being browsed on the remote server.
        /// Uses Unix-style forward slashes for path separation.
        /// </summary>
        public string Folder
        {
            get => folder;
            private set
            {
                // IsRootFolder depends on Folder, so it is announced only when Folder actually
                // changed.
                if (UpdateValue(value, ref folder, FolderIdentifier))
                {
                    OnPropertyChanged(nameof(IsRootFolder));
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the current folder is the root directory.
        /// </summary>
        public bool IsRootFolder
        {
            // Only the exact string "/" counts as root. Directory paths built by GetPath end in a
            // slash, so "/backup/" is not root.
            get => Folder == "/";
        }

        /// <summary>
        /// Gets an array of directory entries in the current folder.
        /// </summary>
        public DirectoryEntry[] Directories
        {
            // Both filters work on an Entries snapshot, so each call takes the lock separately.
            get => Entries.Where(e => e.IsDirectory).ToArray();
        }

        /// <summary>
        /// Gets an array of file entries in the current folder.
        /// </summary>
        public DirectoryEntry[] Files
        {
            get => Entries.Where(e => e.IsFile).ToArray();
        }

        /// <summary>
        /// Gets an array of all entries (files and directories) in the current folder.
        /// </summary>
        public DirectoryEntry[] Entries
        {
            get
            {
                lock (lockObject)
                {
                    // A copy is returned so callers can enumerate it while Navigate replaces the
                    // list.
                    return entryListing.ToArray();
                }
            }
        }

        /// <summary>
        /// Gets or sets the currently selected directory entry in the UI.
        /// </summary>
        public DirectoryEntry SelectedEntry
        {
            get => selectedEntry;
            set => UpdateValue(value, ref selectedEntry, nameof(SelectedEntry));
        }

        /// <summary>
        /// Gets the IP address of the remote server.
        /// This property is abstract and must be implemented by derived classes.
        /// </summary>
        public abstract string IPAddress { get; }

        /// <summary>
        /// Gets a value indicating whether the connection supports restore operations.
        /// Default implementation returns false. Override in derived classes that support restore.
        /// </summary>
        public virtual bool CanRestore => false;

        #endregion Public Properties

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the FileManagerConnectionBase class.
        /// </summary>
        /// <param name="languageService">The language service for text translation.</param>
        /// <param name="name">The display name for the connection.</param>
        public FileManagerConnectionBase(ILanguageService languageService, string name)
        {
            // The language service must be set before Translate is used for the name.
            this.languageService = languageService;

            ConnectionName = Translate(name);

            lockObject = new object();
            entryListing = new List<DirectoryEntry>();

            // The connection starts at the root with an empty listing until the first Navigate.
            Folder = "/";
        }

        #endregion Constructor

        #region Public Methods

        /// <summary>
        /// Navigates to the specified folder on the remote server.
        /// </summary>
        /// <param name="folder">The folder path to navigate to (e.g., "/backup/", "/config/").</param>
        public void Navigate(string folder)
        {
            // The listing is fetched before Folder or the entries change. If the client throws,
            // the previous folder and listing stay as they were.
            GetDirectoryContents(folder, out DirectoryEntry[] directories, out DirectoryEntry[] files);

            Folder = folder;

            // Readers take copies under the same lock, so they never see a half-filled list.
            // Directories come before files in Entries.
            lock (lockObject)
            {
                entryListing.Clear();
                entryListing.AddRange(directories);
                entryListing.AddRange(files);
            }

            OnPropertyChanged(nameof(Directories));
            OnPropertyChanged(nameof(Files));
            OnPropertyChanged(nameof(Entries));
        }

        /// <summary>
        /// Navigates to the currently selected entry if it's a directory.
        /// </summary>
        public void NavigateToSelected()
        {
            // A local copy is taken so a selection change during navigation does not switch the
            // target.
            DirectoryEntry selected = SelectedEntry;

            if (selected == null || !selected.IsDirectory)
            {
                return;
            }

            // GetPath appends a trailing slash for directories, so Navigate receives, for example,
            // "/backup/logs/".
            string path = GetPath(Folder, selected);

            Navigate(path);
        }

        /// <summary>
        /// Refreshes the current directory listing to reflect any external changes.
        /// </summary>
        public void Refresh()
        {
            Navigate(Folder);
        }

        /// <summary>
        /// Transfers a single file from the remote server to the specified local destination path.
        /// </summary>
        /// <param name="file">The directory entry representing the file to transfer.</param>
        /// <param name="destinationPath">The local destination path where the file should be saved.</param>
        public void TransferFile(DirectoryEntry file, string destinationPath)
        {
            // The destination folder is created on demand, and CreateDirectory also creates
            // missing parents.
            if (!Directory.Exists(destinationPath))
            {
                Directory.CreateDirectory(destinationPath);
            }

            IFtpClient client = Client;

            string fileSaveLocation = CombineLocalPath(destinationPath, file.EntryName);
            // The file is resolved against the current Folder, so it must come from the current
            // listing.
            string sourceFile = GetPath(Folder, file);

            client.GetFile(sourceFile, fileSaveLocation);

            OnFileTransferred(sourceFile, fileSaveLocation);
        }

        /// <summary>
        /// Transfers the current directory content from the remote server to the specified destination path.
        /// </summary>
        /// <param name="destinationPath">The local destination path where files should be saved.</param>
        /// <param name="recursive">Specifies whether to include subdirectories in the transfer.</param>
        public void TransferDirectory(string destinationPath, bool recursive)
        {
            TransferDirectory(Folder, destinationPath, recursive);
        }

        #region Backup/Restore

        /// <summary>
        /// Performs a backup of the connection's contents to the specified local destination path.
        /// </summary>
        /// <param name="destinationPath">The local destination path where the backup should be saved.</param>
        public abstract void PerformBackup(string destinationPath);

        /// <summary>
        /// Restores a folder backup made by <see cref="BackupDirectory(string, string, string, bool)"/>
        /// into this connection's folder. Only called where <see cref="CanRestore"/> is true.
        /// </summary>
        /// <param name="archivePath">The local path holding the backup.</param>
        public virtual void PerformRestore(string archivePath)
        {
            RestoreDirectory(archivePath, DirectoryTag);
        }

        /// <summary>
        /// Transfers a specified directory from the remote server to the specified destination path.
        /// </summary>
        /// <param name="destinationPath">The local destination path where files should be saved.</param>
        /// <param name="folder">The source folder path on the remote server to backup.</param>
        /// <param name="tag">A tag identifier for categorizing the backup entry in the manifest.</param>
        /// <param name="recursive">Specifies whether to include subdirectories in the backup.</param>
        public void BackupDirectory(string destinationPath, string folder, string tag, bool recursive)
        {
            // The filter accepts every file and directory.
            BackupDirectory(destinationPath, folder, tag, recursive, (string name, bool isDirectory) =>
            {
                return true;
            });
        }

        /// <summary>
        /// Transfers a specified directory from the remote server to the specified destination path
        /// with support for filtering files and directories during the transfer process.
        /// </summary>
        /// <param name="destinationPath">The local destination path where files should be saved.</param>
        /// <param name="folder">The source folder path on the remote server to backup.</param>
        /// <param name="tag">A tag identifier for categorizing the backup entry in the manifest.</param>
        /// <param name="recursive">Specifies whether to include subdirectories in the backup.</param>
        /// <param name="filter">
        /// A function to determine whether a file or directory should be included in the transfer.
        /// Receives the full name path and a boolean indicating if it's a directory; returns true if it should be transferred, otherwise false.
        /// </param>
        public void BackupDirectory(string destinationPath, string folder, string tag, bool recursive, Func<string, bool, bool> filter)
        {
            string folderName = folder;

            // Path.Combine would discard destinationPath for a second argument starting with a
            // separator. The leading slash is therefore removed, so "C:\bk" and "/config/" give
            // "C:\bk\config/".
            if (folderName.StartsWith("/"))
            {
                folderName = folderName.Substring(1);
            }

            string fullDestinationPath = Path.Combine(destinationPath, folderName);

            // The previous copy is removed first, so files deleted on the remote side do not
            // linger in a new backup.
            FileUtils.DeleteDirectory(fullDestinationPath);
            Directory.CreateDirectory(fullDestinationPath);

            TransferDirectory(folder, fullDestinationPath, recursive, filter);

            Dictionary<string, string> details = new Dictionary<string, string>()
            {
                { ContentsIdentifier, DirectoryTag },
                { FolderIdentifier, folder },
                { TagIdentifier, tag },
            };

            // The manifest describes the whole destinationPath and not only this folder. Its
            // "root" entry is the archive root, and the folder appears as a child directory.
            BuildManifest(destinationPath, details);
        }

        /// <summary>
        /// Attempts to retrieve a value from the manifest file for the given entry name.
        /// </summary>
        /// <param name="archivePath">The local folder to get the manifest file from.</param>
        /// <param name="entryName">The tag name to retrieve the value for.</param>
        /// <param name="value">When this method returns, contains the value associated with the specified entryName if found; otherwise, an empty string.</param>
        /// <returns>True if found, false otherwise.</returns>
        public bool GetManifestDetails(string archivePath, string entryName, out string value)
        {
            value = string.Empty;

            // This throws if the manifest is missing or malformed. A manifest without details
            // still answers Contents with "archive".
            ReadManifest(archivePath, out string _, out int _, out Dictionary<string, string> details, out Dictionary<string, List<string>> _);

            if (!details.ContainsKey(entryName))
            {
                return false;
            }

            value = details[entryName];

            return true;
        }

        /// <summary>
        /// Restores directories and files to the remote server from a local backup archive.
        /// </summary>
        /// <param name="archivePath">The local path containing the backup archive to restore from.</param>
        /// <param name="tag">The tag identifier for categorizing the backup entry in the manifest.</param>
        public void RestoreDirectory(string archivePath, string tag)
        {
            ReadManifest(archivePath, out string manifestType, out int manifestVersion, out Dictionary<string, string> details, out Dictionary<string, List<string>> fileDictionary);
            // The type must match this class, and the version must not be newer than
            // ManifestVersion.
            ValidateManifest(manifestType, manifestVersion);
            // This rejects archives whose Contents detail is not "directory", including manifests
            // with no details at all.
            ValidateContentsFlag(details, DirectoryTag);

            // The manifest keys carry the remote layout: a backup of "/a/b/" is stored under "a\b"
            // below the archive root, so the keys are "root", "root\a" and "root\a\b". Only the
            // "root" key itself falls back to the Folder detail.
            RestoreFiles(details[FolderIdentifier], "root", fileDictionary, archivePath);
        }

        #endregion Backup/Restore

        #endregion Public Methods

        #region Public Methods

        /// <summary>
        /// Generates the full path for a directory entry by combining the current folder path
        /// with the entry name, using Unix-style forward slashes.
        /// </summary>
        /// <param name="entry">The directory entry to generate the path for.</param>
        /// <returns>The complete path string for the entry.</returns>
        public string GetPath(DirectoryEntry entry)
        {
            return GetPath(Folder, entry);
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Retrieves the contents of a directory by separating directories and files into
        /// separate collections for easier processing and UI presentation.
        /// </summary>
        /// <param name="folder">The folder path to retrieve contents from.</param>
        /// <param name="directories">When this method returns, contains an array of directory entries.</param>
        /// <param name="files">When this method returns, contains an array of file entries.</param>
        private void GetDirectoryContents(string folder, out DirectoryEntry[] directories, out DirectoryEntry[] files)
        {
            DirectoryEntry[] entries = Client.GetDirectories(folder);

            directories = entries.Where(e => e.IsDirectory).ToArray();
            files = entries.Where(e => e.IsFile).ToArray();
        }

        #endregion Private Methods

        #region Private Methods

        /// <summary>
        /// Combines a base folder path with a directory entry name to create a full path,
        /// ensuring proper Unix-style path separation with forward slashes.
        /// </summary>
        /// <param name="folder">The base folder path.</param>
        /// <param name="entry">The directory entry to append to the path.</param>
        /// <returns>The combined path string with proper formatting.</returns>
        private string GetPath(string folder, DirectoryEntry entry)
        {
            string path = folder;

            // For example "/backup" with directory "logs" gives "/backup/logs/", and "/" with file
            // "a.txt" gives "/a.txt".
            if (!path.EndsWith("/"))
            {
                path += "/";
            }

            path += entry.EntryName;

            if (entry.IsDirectory)
            {
                path += "/";
            }

            return path;
        }

        /// <summary>
        /// Calculates the corresponding local destination folder path for a remote source folder
        /// during folder transfer operations, maintaining the relative folder structure.
        /// </summary>
        /// <param name="baseDestinationFolder">The base local destination folder path.</param>
        /// <param name="sourceBaseFolder">The original source base folder on the remote server.</param>
        /// <param name="sourceFolder">The current source folder being processed.</param>
        /// <returns>The corresponding local destination folder path.</returns>
        private string GetDestinationFolder(string baseDestinationFolder, string sourceBaseFolder, string sourceFolder)
        {
            // sourceFolder must start with sourceBaseFolder. For example base "/backup/" and
            // source "/backup/logs/" leave "logs/", which maps to destination "\logs/". Without a
            // trailing slash on the base, the leftover "/logs/" has its slash removed below.
            string subFolder = sourceFolder.Substring(sourceBaseFolder.Length);

            if (subFolder.StartsWith("/"))
            {
                subFolder = subFolder.Substring(1);
            }

            string fullDestinationFolder = CombineLocalPath(baseDestinationFolder, subFolder);

            return fullDestinationFolder;
        }

        /// <summary>
        /// Combines a local base folder with a relative path and ensures the result stays within the base folder.
        /// </summary>
        /// <param name="baseFolder">The local base folder path.</param>
        /// <param name="relativePath">The relative path to append to the base folder.</param>
        /// <returns>The combined local path.</returns>
        private static string CombineLocalPath(string baseFolder, string relativePath)
        {
            // If relativePath is rooted, Path.Combine returns it unchanged. The check below then
            // rejects it unless it lies under baseFolder.
            string combined = Path.Combine(baseFolder, relativePath);

            // An empty base folder is measured against the current directory.
            string basePath = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
            string fullPath = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? Path.Combine(basePath, relativePath) : combined);
            string prefix = basePath.EndsWith(Path.DirectorySeparatorChar.ToString()) ? basePath : basePath + Path.DirectorySeparatorChar;

            // The result must be baseFolder itself or lie below it, compared without case. For
            // example base "C:\dst" with "..\x" resolves to "C:\x", which fails the prefix
            // "C:\dst\" and throws.
            if (!string.Equals(fullPath.TrimEnd(Path.DirectorySeparatorChar), basePath.TrimEnd(Path.DirectorySeparatorChar), StringComparison.OrdinalIgnoreCase)
                && !fullPath.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidOperationException();
            }

            return combined;
        }

        /// <summary>
        /// Builds an XML element hierarchy representing the local directory structure and its
        /// contents, creating nested Directory and File elements with Name attributes for
        /// subsequent manifest creation.
        /// </summary>
        /// <param name="directoryPath">The path of the directory to analyze and represent in XML.</param>
        /// <param name="parentName">The parent name to use for nested directory paths.</param>
        /// <returns>The XML element containing the directory hierarchy with nested children.</returns>
        private XElement CreateDirectoryXml(string directoryPath, string parentName)
        {
            DirectoryInfo info = new DirectoryInfo(directoryPath);
            // The top level is named "root", and nested names are joined with the platform
            // separator. RestoreFiles strips the "root" prefix and turns "\" back into "/".
            string name = string.IsNullOrEmpty(parentName) ? "root" : Path.Combine(parentName, info.Name);
            XElement element = new XElement("Directory", new XAttribute("Name", name));

            foreach (FileInfo folder in info.GetFiles())
            {
                element.Add(new XElement("File", new XAttribute("Name", folder.Name)));
            }

            foreach (DirectoryInfo folder in info.GetDirectories())
            {
                element.Add(CreateDirectoryXml(folder.FullName, name));
            }

            return element;
        }

        /// <summary>
        /// Constructs a fully qualified file path for local storage by combining the base archive folder,
        /// an optional subfolder, and the file name, using Windows-style backslashes for path separation.
        /// </summary>
        /// <param name="folder">The base archive folder path.</param>
        /// <param name="subFolder">The subfolder path to be converted to Windows-style path format.</param>
        /// <param name="fileName">The name of the file to append to the resulting path.</param>
        /// <returns>A fully combined and sanitized Windows-style file path.</returns>
        private string FormatPCPath(string folder, string subFolder, string fileName)
        {
            string path = folder;

            // Backslashes are used whatever the platform, and forward slashes in subFolder are
            // converted. An empty subFolder yields folder plus "\" plus fileName.
            if (!path.EndsWith("\\"))
            {
                path += "\\";
            }

            string subFolderPath = subFolder.Replace("/", "\\");

            if (subFolderPath.StartsWith("\\"))
            {
                subFolderPath = subFolderPath.Substring(1);
            }

            path += subFolderPath;

            if (!path.EndsWith("\\"))
            {
                path += "\\";
            }

            path += fileName;

            return path;
        }

        /// <summary>
        /// Transfers directory-structure and the corresponding files from the specified remote controller folder to the
        /// supplied local destination folder. Only the files of the source folder are transferred when recursive is set to false.
        /// </summary>
        /// <param name="sourcePath">The source folder path on the remote server.</param>
        /// <param name="destinationPath">The local destination folder where files should be stored.</param>
        /// <param name="recursive">Specifies whether to include subfolders in the transfer.</param>
        protected void TransferDirectory(string sourcePath, string destinationPath, bool recursive)
        {
            // The filter accepts every file and directory.
            TransferDirectory(sourcePath, destinationPath, recursive, (string name, bool isDirectory) =>
            {
                return true;
            });
        }

        /// <summary>
        /// Transfers directory-structure and the corresponding files from the specified remote controller folder to the
        /// supplied local destination folder. Only the files of the source folder are transferred when recursive is set to false.
        /// </summary>
        /// <param name="sourcePath">The source folder path on the remote server.</param>
        /// <param name="destinationPath">The local destination folder where files should be stored.</param>
        /// <param name="recursive">Specifies whether to include subfolders in the transfer.</param>
        /// <param name="filter">
        /// A function to determine whether a file or directory should be included in the transfer.
        /// Receives the full name path and a boolean indicating if it's a directory; returns true if it should be transferred, otherwise false.
        /// </param>
        protected void TransferDirectory(string sourcePath, string destinationPath, bool recursive, Func<string, bool, bool> filter)
        {
            IFtpClient client = Client;

            // The walk is breadth-first. Every queued path is built from sourcePath with GetPath,
            // so each one starts with sourceBaseFolder, which GetDestinationFolder relies on.
            Queue<string> sourceFolders = new Queue<string>();
            sourceFolders.Enqueue(sourcePath);

            string sourceBaseFolder = sourcePath;

            while (sourceFolders.Count > 0)
            {
                string sourceFolder = sourceFolders.Dequeue();

                // A directory rejected by the filter is skipped together with its files and its
                // whole subtree, because its subfolders are never queued.
                if (!filter.Invoke(sourceFolder, true))
                {
                    continue;
                }

                string destinationFolder = GetDestinationFolder(destinationPath, sourceBaseFolder, sourceFolder);

                // The local folder is created before listing, so empty remote folders still appear
                // in the backup and in its manifest.
                if (!Directory.Exists(destinationFolder))
                {
                    Directory.CreateDirectory(destinationFolder);
                }

                GetDirectoryContents(sourceFolder, out DirectoryEntry[] directories, out DirectoryEntry[] files);

                foreach (DirectoryEntry file in files)
                {
                    string fileName = CombineLocalPath(destinationFolder, file.EntryName);
                    string remoteFilePath = GetPath(sourceFolder, file);

                    if (!filter(remoteFilePath, false))
                    {
                        continue;
                    }

                    client.GetFile(remoteFilePath, fileName);

                    // The event is raised per file, after the file has been written locally.
                    OnFileTransferred(remoteFilePath, fileName);
                }

                // Without recursion only the files of sourcePath itself are copied.
                if (!recursive)
                {
                    continue;
                }

                foreach (DirectoryEntry directory in directories)
                {
                    string subFolder = GetPath(sourceFolder, directory);
                    sourceFolders.Enqueue(subFolder);
                }
            }
        }

        /// <summary>
        /// Deletes the contents of the supplied remote directory path. Existing directory structures and files
        /// will be deleted when recursive is set to true. Only the files existing in the root folder will be
        /// deleted when recursive is false.
        /// </summary>
        /// <param name="path">The folderpath to the remote directory on the server.</param>
        /// <param name="recursive">Determines if the subfolders and their contents should be deleted.</param>
        protected void DeleteRemoteDirectoryContents(string path, bool recursive)
        {
            IFtpClient client = Client;

            foreach (DirectoryEntry d in client.GetDirectories(path))
            {
                if (d.IsDirectory & recursive)
                {
                    // Child paths are joined directly, so path must end with "/" for them to be
                    // correct.
                    string e = path + d.EntryName + "/";

                    // The contents are removed depth-first, so a folder is emptied before it is
                    // removed itself.
                    DeleteRemoteDirectoryContents(e, recursive);
                }

                if (d.IsFile)
                {
                    client.RemoveFile(GetPath(path, d));
                }
            }

            // Without recursion, subfolders and the folder itself are kept, and only its direct
            // files are removed.
            if (recursive)
            {
                client.RemoveFolder(path, false);
            }
        }

        /// <summary>
        /// Creates a manifest file (Manifest.xml) that contains a structured representation of the directory
        /// indicated by the supplied sourcePath. The manifest file is placed in the root of the indicated
        /// source path folder. An optional key/value pair can be provided to easily share details that will
        /// be required for a restore action (i.e. Directory Path, File Path, Version etc.)
        /// </summary>
        /// <param name="sourcePath">The path of the delivered directory from which the manifest should be generated.</param>
        /// <param name="tags">An optional list of key/value pairs that can be stored in the manifest file.</param>
        protected void BuildManifest(string sourcePath, Dictionary<string, string> tags)
        {
            XElement manifest = new XElement(
                "Manifest",
                new XElement("Type", GetType().Name),
                new XElement("Version", ManifestVersion),
                CreateDirectoryXml(sourcePath, "")
            );

            XElement details = new XElement("Details");

            foreach (KeyValuePair<string, string> tag in tags)
            {
                // Each detail key becomes an element name, so keys must be valid XML names or
                // XName creation throws.
                details.Add(new XElement(tag.Key, tag.Value));
            }

            manifest.Add(details);

            string manifestFilePath = Path.Combine(sourcePath, ManifestFileName);

            manifest.Save(manifestFilePath);
        }

        /// <summary>
        /// Reads from a Manifest.xml file in the root of the specified archivePath folder. An InvalidOperationException is thrown
        /// if the Manifest file doesn't exist, or does not contain exactly one type and one version key. Keys
        /// Contents, Tag and Folder will be returned in the details dictionary if they exist, and the remaining directory and
        /// file information is returned in the fileDictionary dictionary.
        /// </summary>
        /// <param name="archivePath">The path to the root of the archive to read from.</param>
        /// <param name="manifestType">Returns the Type property from the Manifest file (the type name of the connection that created it).</param>
        /// <param name="manifestVersion">Returns the current manifest Version from the Manifest file.</param>
        /// <param name="details">Returns the additional details stored in the Manifest file.</param>
        /// <param name="fileDictionary">Returns a list of the folder and files listed in the Manifest file.</param>
        protected void ReadManifest(string archivePath, out string manifestType, out int manifestVersion, out Dictionary<string, string> details, out Dictionary<string, List<string>> fileDictionary)
        {
            string manifestFilePath = Path.Combine(archivePath, ManifestFileName);

            // A missing manifest raises the same translated error as a malformed one.
            if (!File.Exists(manifestFilePath))
            {
                throw new InvalidOperationException(Translate("Common_FileManager_InvalidManifestFile"));
            }

            XElement manifest = XElement.Load(manifestFilePath);

            // Descendants searches the whole tree, so a second Version or Type element anywhere in
            // the file makes the manifest invalid.
            IEnumerable<XElement> versionElements = manifest.Descendants("Version");

            if (versionElements.Count() != 1)
            {
                throw new InvalidOperationException(Translate("Common_FileManager_InvalidManifestFile"));
            }

            // A non-numeric version makes int.Parse throw a FormatException rather than an
            // InvalidOperationException.
            manifestVersion = int.Parse(versionElements.First().Value);

            IEnumerable<XElement> typeElements = manifest.Descendants("Type");

            if (typeElements.Count() != 1)
            {
                throw new InvalidOperationException(Translate("Common_FileManager_InvalidManifestFile"));
            }

            Dictionary<string, List<string>> localFileDictionary = new Dictionary<string, List<string>>();

            manifestType = typeElements.First().Value;

            IEnumerable<XElement> directoryElements = manifest.Descendants("Directory");

            foreach (XElement directoryElement in directoryElements)
            {
                string name = directoryElement.Attribute("Name").Value;
                // A File element without a Name attribute yields a null entry in the list.
                List<string> files = directoryElement.Elements("File").Select(file => (string)file.Attribute("Name")).ToList();

                if (!localFileDictionary.ContainsKey(name))
                {
                    localFileDictionary[name] = files;

                    continue;
                }

                // Directory elements with the same Name are merged into one file list.
                localFileDictionary[name].AddRange(files);
            }

            fileDictionary = localFileDictionary;
            details = new Dictionary<string, string>();

            IEnumerable<XElement> additionalDetails = manifest.Descendants("Details");

            foreach (XElement detail in additionalDetails)
            {
                foreach (XElement element in detail.Descendants())
                {
                    string key = element.Name.LocalName;
                    string value = element.Value;

                    // When a key appears more than once, the last value wins.
                    if (details.ContainsKey(key))
                    {
                        details[key] = value;

                        continue;
                    }

                    details[key] = value;
                }
            }

            // A manifest without details is treated as an archive, so ValidateContentsFlag rejects
            // it for a directory restore.
            if (details.Count == 0)
            {
                details.Add(ContentsIdentifier, ArchiveTag);
            }
        }

        /// <summary>
        /// Validates the information found in a manifest file against the expected type and version values.
        /// An InvalidOperationException is thrown if the type does not match the type of this connection, or
        /// the version is higher than the current ManifestVersion constant.
        /// </summary>
        /// <param name="manifestType">The type from the manifest file to check.</param>
        /// <param name="manifestVersion">The version from the manifest file to check.</param>
        protected void ValidateManifest(string manifestType, int manifestVersion)
        {
            if (GetType().Name != manifestType)
            {
                throw new InvalidOperationException(Translate("Common_FileManager_InvalidManifestFile"));
            }

            // Older manifest versions are accepted, and only newer ones are refused.
            if (manifestVersion > ManifestVersion)
            {
                throw new InvalidOperationException(Translate("Common_FileManager_InvalidManifestVersion"));
            }
        }

        /// <summary>
        /// Validates the ContentsIdentifier key from the details collection against the expected tag value.
        /// </summary>
        /// <param name="details">The collection to validate.</param>
        /// <param name="expectedTag">The expected contents tag flag to match against.</param>
        protected void ValidateContentsFlag(Dictionary<string, string> details, string expectedTag)
        {
            bool matchingContents = false;

            if (details.ContainsKey(ContentsIdentifier))
            {
                // This is a case-sensitive comparison. A missing Contents key fails the same way
                // as a different value.
                matchingContents = string.Compare(details[ContentsIdentifier], expectedTag) == 0;
            }

            if (!matchingContents)
            {
                throw new InvalidOperationException(Translate("Common_FileManager_InvalidManifestFile"));
            }
        }

        /// <summary>
        /// Restores files from a local archive to a destination directory on the remote server.
        /// </summary>
        /// <param name="targetDirectory">The target directory on the remote server.</param>
        /// <param name="dictionaryKey">The dictionary entry with the archived structure and files to restore.</param>
        /// <param name="fileDictionary">The Dictionary containing the archived file structure with associated files.</param>
        /// <param name="archivePath">The local directory containing the file(s) to be restored on the remote server.</param>
        protected void RestoreFiles(string targetDirectory, string dictionaryKey, Dictionary<string, List<string>> fileDictionary, string archivePath)
        {
            IFtpClient client = Client;

            // The prefix match ignores case, and the keys are copied with ToArray before the loop.
            // The keys are added in manifest document order, so a parent directory is met before
            // its children.
            foreach (string key in fileDictionary.Keys
                .Where(key => key.ToLower().StartsWith(dictionaryKey.ToLower()))
                .ToArray())
            {
                string remotePath = targetDirectory;
                // Stripping the "root" prefix leaves the remote path itself, because the backup
                // stored the folder under its own path below the archive root. For example
                // "root\config" becomes "\config" and then "/config", while "root" becomes "" and
                // keeps targetDirectory.
                string adjustedName = key.Substring(dictionaryKey.Length);

                if (adjustedName.Length > 0)
                {
                    adjustedName = adjustedName.Replace("\\", "/");
                    remotePath = adjustedName;
                }

                // Each level is created on its own, so "/a" must exist before "/a/b" is added.
                // This holds because the parent's key is met first.
                if (!client.DoesFolderExist(remotePath))
                {
                    client.AddFolder(remotePath);
                }

                foreach (string fileName in fileDictionary[key])
                {
                    // This rebuilds the archive location from the same remote path, for example
                    // archive "C:\bk", remotePath "/config" and file "a.xml" give
                    // "C:\bk\config\a.xml".
                    string localFile = FormatPCPath(archivePath, remotePath, fileName);

                    client.PutFile(localFile, remotePath, fileName);

                    // The event reports the local source and the remote target as
                    // "remotePath/fileName".
                    OnFileTransferred(localFile, $"{remotePath}/{fileName}");
                }
            }
        }

        /// <summary>
        /// Handles connection state changes by updating properties and notifying subscribers.
        /// </summary>
        protected void OnConnectionStateChanged()
        {
            // When the connection goes down, the listing is cleared so no stale entries remain.
            // Folder keeps its value, so Refresh returns to it later.
            if (!IsActive)
            {
                lock (lockObject)
                {
                    entryListing.Clear();
                }

                OnPropertyChanged(nameof(Directories));
                OnPropertyChanged(nameof(Files));
                OnPropertyChanged(nameof(Entries));
            }

            ConnectionStateChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Handles file transfer completion by notifying subscribers of the completed transfer.
        /// </summary>
        /// <param name="sourceFile">The source file that was transferred.</param>
        /// <param name="destinationFile">The destination file path where the file was saved.</param>
        protected void OnFileTransferred(string sourceFile, string destinationFile)
        {
            FileTransferred?.Invoke(this, new FileTransferEventArguments(sourceFile, destinationFile));
        }

        /// <summary>
        /// Translates a language key to its localized equivalent.
        /// </summary>
        /// <param name="key">The language key to translate.</param>
        /// <returns>The localized text for the specified key.</returns>
        protected string Translate(string key)
        {
            return languageService.GetLanguageText(key);
        }

        #endregion Private Methods

        #region IDisposable

        /// <summary>
        /// Releases the unmanaged resources used by the FileManagerConnectionBase and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">True to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// Releases all resources used by the FileManagerConnectionBase.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion IDisposable
    }
}
