using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Protection;

namespace Ralvenia.Common.Communication.Managers.Projects
{
    /// <summary>
    /// Keeps the project repositories (local folders, and the controller's flash and memory while
    /// connected) and the projects in them. Files are edited in a per-project cache folder under
    /// the cache root; <see cref="SaveProject"/> mirrors the cache back to the project's source.
    /// Changes run on the background executor: callers wait for IsBackgroundExecuting to clear.
    /// </summary>
    public class ProjectManager : ManagerControllerBase
    {
        #region Members

        /// <summary>Controller folder holding the flash projects.</summary>
        public const string FlashProjectFolder = "/flash/projects";

        /// <summary>Controller folder projects are copied to before being loaded into memory.</summary>
        public const string MemoryProjectFolder = "/flash/projects/memory";

        private const string ResourceFileName = "Resource.gpl";

        private readonly object lockObject = new object();
        private readonly IProtectionService protectionService;
        private readonly IDefaultProjectGenerator defaultProjectGenerator;
        private readonly string cacheRoot;
        private readonly ObservableCollection<ProjectRepository> repositories;
        private readonly Dictionary<ProjectRepository, string> cacheFolders;

        #endregion

        #region Events

        /// <summary>Raised before a project is deleted.</summary>
        public event Action<GplProject> ProjectDeleting;

        /// <summary>Raised before a file is removed from a project.</summary>
        public event Action<GplProject, GplFile> ProjectFileDeleting;

        #endregion

        #region Properties

        public ObservableCollection<ProjectRepository> Repositories => this.repositories;

        /// <summary>The lock held while the repository, project and file lists change.</summary>
        public object SyncRoot => this.lockObject;

        /// <summary>Every project of every repository.</summary>
        public GplProject[] Projects
        {
            get
            {
                lock (this.lockObject)
                {
                    return this.repositories.SelectMany(r => r.Projects).ToArray();
                }
            }
        }

        public GplProject[] MemoryProjects => this.GetProjects(ProjectSource.RemoteMemory);

        public GplProject[] FlashProjects => this.GetProjects(ProjectSource.RemoteFlash);

        public GplProject[] PCProjects => this.GetProjects(ProjectSource.Local);

        #endregion

        #region Constructor

        /// <summary>
        /// Creates the manager with the fixed local repository at <paramref name="projectRoot"/>.
        /// </summary>
        public ProjectManager(ILanguageService languageService, ILogService logService, IProtectionService protectionService,
            IDefaultProjectGenerator defaultProjectGenerator, ControllerHelper controller, string cacheRoot, string projectRoot)
            : base(languageService, logService, controller, nameof(ProjectManager), true)
        {
            this.protectionService = protectionService;
            this.defaultProjectGenerator = defaultProjectGenerator;
            this.cacheRoot = cacheRoot;
            this.repositories = new ObservableCollection<ProjectRepository>();
            this.cacheFolders = new Dictionary<ProjectRepository, string>();

            this.AddRepository(new ProjectRepository(Path.GetFileName(projectRoot.TrimEnd('\\', '/')), projectRoot, ProjectSource.Local, true));

            controller.ConnectionStateChanged += this.Controller_ConnectionStateChanged;
            if (controller.IsActive)
                this.Controller_ConnectionStateChanged(true);
        }

        #endregion

        #region Repositories

        /// <summary>Links a local folder as a repository and lists its projects. A folder already linked is not linked twice.</summary>
        public ProjectRepository LinkLocalRepository(string alias, string location)
        {
            var existing = this.repositories.FirstOrDefault(r => r.Source == ProjectSource.Local
                && string.Compare(Path.GetFullPath(r.Location), Path.GetFullPath(location), true) == 0);
            if (existing != null)
                return existing;

            Directory.CreateDirectory(location);
            return this.AddRepository(new ProjectRepository(alias, location, ProjectSource.Local, false));
        }

        /// <summary>Removes a repository that is not fixed; its projects stay on disk.</summary>
        public void UnlinkRepository(ProjectRepository repository)
        {
            if (repository.IsFixed)
                return;

            lock (this.lockObject)
            {
                this.repositories.Remove(repository);
            }
            this.DeleteCache(repository);
            this.OnPropertyChanged(nameof(this.Projects));
        }

        /// <summary>Lists the repository's projects again.</summary>
        public void RefreshRepository(ProjectRepository repository)
        {
            this.BeginInvoke(() => this.ScanRepository(repository));
        }

        public bool DoesProjectExist(ProjectRepository repository, string projectName)
        {
            return repository.Projects.Any(p => string.Compare(p.Name, projectName, true) == 0)
                || (repository.Source == ProjectSource.Local && Directory.Exists(Path.Combine(repository.Location, projectName)));
        }

        #endregion

        #region Projects

        /// <summary>Creates a project from the default project files and saves it to the repository.</summary>
        public void CreateNewProject(ProjectRepository repository, string projectName)
        {
            this.BeginInvoke(() =>
            {
                GplProject project = this.NewProject(repository, projectName);
                this.defaultProjectGenerator.GenerateProjectFiles(projectName, project.CachePath);
                project.LoadManifest(project.CachePath);
                project.IsCacheValid = true;
                this.AddProject(repository, project);
                this.SaveProjectInternal(project);
            });
        }

        /// <summary>Writes the manifest and mirrors the cache to the project's source.</summary>
        public void SaveProject(GplProject project)
        {
            this.BeginInvoke(() => this.SaveProjectInternal(project));
        }

        /// <summary>
        /// Fills the cache from the project's source unless it is valid already. Returns whether
        /// the cache is valid; a remote copy may take up to <paramref name="timeout"/> ms.
        /// </summary>
        public bool UpdateCache(GplProject project, int timeout)
        {
            lock (project)
            {
                if (project.IsCacheValid)
                    return true;

                Directory.CreateDirectory(project.CachePath);
                if (project.Source == ProjectSource.Local)
                {
                    foreach (string file in Directory.GetFiles(project.SourcePath))
                        File.Copy(file, Path.Combine(project.CachePath, Path.GetFileName(file)), true);
                }
                else
                {
                    var fileSystem = this.Controller.FileSystem;
                    foreach (var entry in fileSystem.GetDirectories(project.SourcePath).Where(e => e.IsFile))
                        fileSystem.GetFile(project.SourcePath + "/" + entry.EntryName, Path.Combine(project.CachePath, entry.EntryName));
                }

                lock (this.lockObject)
                    project.LoadManifest(project.CachePath);
                project.IsCacheValid = true;
                return true;
            }
        }

        /// <summary>Drops the cached files and their changes; the next UpdateCache reads the source again.</summary>
        public void ClearCache(GplProject project)
        {
            lock (project)
            {
                project.IsCacheValid = false;
                if (Directory.Exists(project.CachePath))
                    Directory.Delete(project.CachePath, true);
                if (project.Source == ProjectSource.Local)
                    lock (this.lockObject)
                        project.LoadManifest(project.SourcePath);
            }
        }

        public void DeleteProject(GplProject project)
        {
            this.BeginInvoke(() =>
            {
                this.ProjectDeleting?.Invoke(project);
                switch (project.Source)
                {
                    case ProjectSource.Local:
                        if (Directory.Exists(project.SourcePath))
                            Directory.Delete(project.SourcePath, true);
                        break;
                    case ProjectSource.RemoteFlash:
                        this.Controller.FileSystem.RemoveFolder(project.SourcePath, true);
                        break;
                    case ProjectSource.RemoteMemory:
                        this.Controller.UnloadProject(project.Name);
                        break;
                }
                this.RemoveProject(project);
            });
        }

        /// <summary>Unloads a project from the controller's memory.</summary>
        public void UnloadProject(GplProject project)
        {
            this.BeginInvoke(() =>
            {
                this.Controller.UnloadProject(project.Name);
                if (project.Source == ProjectSource.RemoteMemory)
                    this.RemoveProject(project);
            });
        }

        /// <summary>Renames the project in its repository; the old source is removed after the new one is saved.</summary>
        public void RenameProject(GplProject project, string newName)
        {
            this.BeginInvoke(() =>
            {
                this.UpdateCache(project, 20000);
                GplProject renamed = this.NewProject(project.Repository, newName);
                this.CopyFiles(project.CachePath, renamed.CachePath);
                renamed.LoadManifest(renamed.CachePath);
                renamed.IsCacheValid = true;
                renamed.UpdateProperties(project.EntryPoint, project.ProjectLibraries, project.Files.Select(f => f.Name).ToArray(), false);

                this.DeleteSource(project);
                this.RemoveProject(project);
                this.AddProject(renamed.Repository, renamed);
                this.SaveProjectInternal(renamed);
            });
        }

        /// <summary>Copies the project, with its unsaved changes, into another repository under a new name.</summary>
        public void CopyProject(GplProject project, ProjectRepository destination, string newName)
        {
            this.BeginInvoke(() =>
            {
                this.UpdateCache(project, 20000);
                project.SaveManifest();
                this.ImportFolder(project.CachePath, destination, newName, true);
            });
        }

        /// <summary>
        /// Imports a project folder, or a .zip archive of one, into a repository. An existing
        /// project of the same name is replaced only when <paramref name="overwrite"/> is set.
        /// </summary>
        public void ImportProject(string folderOrArchive, ProjectRepository repository, bool overwrite)
        {
            this.BeginInvoke(() =>
            {
                string folder = folderOrArchive;
                string extracted = null;
                if (File.Exists(folderOrArchive))
                {
                    extracted = Path.Combine(this.cacheRoot, "Import_" + Guid.NewGuid().ToString("N"));
                    ZipFile.ExtractToDirectory(folderOrArchive, extracted);
                    string[] inner = Directory.GetDirectories(extracted);
                    folder = Directory.GetFiles(extracted).Length == 0 && inner.Length == 1 ? inner[0] : extracted;
                }

                try
                {
                    string name = extracted != null && folder == extracted
                        ? Path.GetFileNameWithoutExtension(folderOrArchive)
                        : Path.GetFileName(folder.TrimEnd('\\', '/'));
                    this.ImportFolder(folder, repository, name, overwrite);
                }
                finally
                {
                    if (extracted != null)
                        Directory.Delete(extracted, true);
                }
            });
        }

        /// <summary>Writes the project, with its unsaved changes, into a folder named after it under <paramref name="folder"/>.</summary>
        public void ExportProject(GplProject project, string folder)
        {
            this.BeginInvoke(() =>
            {
                this.UpdateCache(project, 20000);
                project.SaveManifest();
                string destination = Path.Combine(folder, project.Name);
                Directory.CreateDirectory(destination);
                this.CopyFiles(project.CachePath, destination);
            });
        }

        #endregion

        #region Project Files

        /// <summary>Copies a file into the project (replacing a file of the same name).</summary>
        public void AddProjectFile(GplProject project, string filePath)
        {
            this.BeginInvoke(() => this.AddFile(project, Path.GetFileName(filePath), target => File.Copy(filePath, target, true)));
        }

        /// <summary>Adds a file with the given content to the project.</summary>
        public void AddProjectFile(GplProject project, string fileName, byte[] data)
        {
            this.BeginInvoke(() => this.AddFile(project, fileName, target => File.WriteAllBytes(target, data)));
        }

        /// <summary>Adds the files the default project generator makes for a file of that kind.</summary>
        public void AddDefaultProjectFile(GplProject project, string fileName, GplFileType kind)
        {
            this.BeginInvoke(() =>
            {
                foreach (string generated in this.defaultProjectGenerator.GenerateDefaultProjectFiles(kind, project, fileName))
                {
                    this.AddFile(project, Path.GetFileName(generated), target => File.Copy(generated, target, true));
                }
            });
        }

        /// <summary>Adds the default resource module (Resource.gpl) to the project.</summary>
        public void AddDefaultResourceFile(GplProject project)
        {
            this.BeginInvoke(() =>
            {
                string content = this.defaultProjectGenerator.GenerateDefaultResourceFile();
                this.AddFile(project, ResourceFileName, target => File.WriteAllText(target, content));
            });
        }

        public void DeleteProjectFile(GplProject project, GplFile file)
        {
            this.BeginInvoke(() =>
            {
                this.ProjectFileDeleting?.Invoke(project, file);
                this.UpdateCache(project, 20000);
                lock (this.lockObject)
                    project.Files.Remove(file);
                string path = Path.Combine(project.CachePath, file.Name);
                if (File.Exists(path))
                    File.Delete(path);
                project.SetModified(true);
            });
        }

        public void RenameProjectFile(GplProject project, GplFile file, string newName)
        {
            this.BeginInvoke(() =>
            {
                this.UpdateCache(project, 20000);
                File.Move(Path.Combine(project.CachePath, file.Name), Path.Combine(project.CachePath, newName));
                file.Name = newName;
                file.IsModified = true;
            });
        }

        /// <summary>Adds a file of one project to another.</summary>
        public void CopyFileToProject(GplProject sourceProject, GplFile sourceFile, GplProject destinationProject)
        {
            this.BeginInvoke(() =>
            {
                this.UpdateCache(sourceProject, 20000);
                string source = Path.Combine(sourceProject.CachePath, sourceFile.Name);
                this.AddFile(destinationProject, sourceFile.Name, target => File.Copy(source, target, true));
            });
        }

        /// <summary>Replaces a file by its protected copy (same base name, .gpp), which only the password opens.</summary>
        public void ProtectFile(GplProject project, GplFile file, string author, string password)
        {
            this.BeginInvoke(() =>
            {
                this.UpdateCache(project, 20000);
                string source = Path.Combine(project.CachePath, file.Name);
                string protectedName = Path.ChangeExtension(file.Name, ".gpp");
                this.AddFile(project, protectedName, target => this.protectionService.Protect(source, target, password, author));
                this.ProjectFileDeleting?.Invoke(project, file);
                lock (this.lockObject)
                    project.Files.Remove(file);
                File.Delete(source);
            });
        }

        /// <summary>Adds the unprotected content of a protected file under its original name.</summary>
        public void UnprotectFile(GplProject project, GplFile file, string password, string originalFileName)
        {
            this.BeginInvoke(() =>
            {
                this.UpdateCache(project, 20000);
                string source = Path.Combine(project.CachePath, file.Name);
                this.AddFile(project, originalFileName, target => this.protectionService.Unprotect(source, target, password));
            });
        }

        #endregion

        #region Private Methods

        private GplProject[] GetProjects(ProjectSource source)
        {
            lock (this.lockObject)
            {
                return this.repositories.Where(r => r.Source == source).SelectMany(r => r.Projects).ToArray();
            }
        }

        private ProjectRepository AddRepository(ProjectRepository repository)
        {
            lock (this.lockObject)
            {
                this.cacheFolders[repository] = Path.Combine(this.cacheRoot, Guid.NewGuid().ToString("N"));
                this.repositories.Add(repository);
            }
            if (repository.Source == ProjectSource.Local)
                this.ScanRepository(repository);
            else
                this.BeginInvoke(() => this.ScanRepository(repository));
            return repository;
        }

        /// <summary>
        /// Lists the projects of a repository: the sub folders of a local or flash repository, the
        /// memory area left out of flash.
        /// Memory projects are those this manager loaded, so memory keeps its list.
        /// </summary>
        private void ScanRepository(ProjectRepository repository)
        {
            if (repository.Source == ProjectSource.RemoteMemory)
                return;

            string[] names = repository.Source == ProjectSource.Local
                ? Directory.GetDirectories(repository.Location).Select(Path.GetFileName).ToArray()
                : this.Controller.FileSystem.GetDirectories(repository.Location).Where(e => e.IsDirectory && repository.Location + "/" + e.EntryName != MemoryProjectFolder).Select(e => e.EntryName).ToArray();

            lock (this.lockObject)
            {
                repository.Projects.Clear();
                foreach (string name in names.OrderBy(n => n, StringComparer.OrdinalIgnoreCase))
                {
                    GplProject project = this.NewProject(repository, name);
                    if (repository.Source == ProjectSource.Local)
                        project.LoadManifest(project.SourcePath);
                    repository.Projects.Add(project);
                }
            }
            this.OnPropertyChanged(nameof(this.Projects));
        }

        private GplProject NewProject(ProjectRepository repository, string name)
        {
            string sourcePath = repository.Source == ProjectSource.Local
                ? Path.Combine(repository.Location, name)
                : repository.Location + "/" + name;
            string cachePath = Path.Combine(this.cacheFolders[repository], name);
            return new GplProject(repository, name, sourcePath, cachePath);
        }

        private void AddProject(ProjectRepository repository, GplProject project)
        {
            lock (this.lockObject)
            {
                var existing = repository.Projects.FirstOrDefault(p => string.Compare(p.Name, project.Name, true) == 0);
                if (existing != null)
                    repository.Projects.Remove(existing);
                repository.Projects.Add(project);
            }
            this.OnPropertyChanged(nameof(this.Projects));
        }

        private void RemoveProject(GplProject project)
        {
            lock (this.lockObject)
            {
                project.Repository.Projects.Remove(project);
            }
            if (Directory.Exists(project.CachePath))
                Directory.Delete(project.CachePath, true);
            this.OnPropertyChanged(nameof(this.Projects));
        }

        /// <summary>Writes a file into the project's cache through <paramref name="write"/> and marks it modified.</summary>
        private void AddFile(GplProject project, string fileName, Action<string> write)
        {
            this.UpdateCache(project, 20000);
            write(Path.Combine(project.CachePath, fileName));
            GplFile file = project.GetFile(fileName);
            if (file == null)
            {
                file = new GplFile(project, fileName);
                lock (this.lockObject)
                    project.Files.Add(file);
            }
            file.IsModified = true;
        }

        private void ImportFolder(string folder, ProjectRepository repository, string name, bool overwrite)
        {
            GplProject existing = repository.Projects.FirstOrDefault(p => string.Compare(p.Name, name, true) == 0);
            if (existing != null && !overwrite)
                return;

            GplProject project = this.NewProject(repository, name);
            if (Directory.Exists(project.CachePath))
                Directory.Delete(project.CachePath, true);
            this.CopyFiles(folder, project.CachePath);
            project.LoadManifest(project.CachePath);
            project.Name = name;
            project.IsCacheValid = true;
            this.AddProject(repository, project);
            this.SaveProjectInternal(project);
        }

        /// <summary>
        /// Writes the manifest into the cache and makes the source hold exactly the cached files.
        /// A memory project is loaded into the controller again from its flash copy.
        /// </summary>
        private void SaveProjectInternal(GplProject project)
        {
            this.UpdateCache(project, 20000);
            project.SaveManifest();
            string[] cached = Directory.GetFiles(project.CachePath);

            if (project.Source == ProjectSource.Local)
            {
                Directory.CreateDirectory(project.SourcePath);
                foreach (string file in Directory.GetFiles(project.SourcePath))
                {
                    if (!cached.Any(c => string.Compare(Path.GetFileName(c), Path.GetFileName(file), true) == 0))
                        File.Delete(file);
                }
                this.CopyFiles(project.CachePath, project.SourcePath);
            }
            else
            {
                var fileSystem = this.Controller.FileSystem;
                if (fileSystem.DoesFolderExist(project.SourcePath))
                    fileSystem.RemoveFolder(project.SourcePath, true);
                fileSystem.AddFolder(project.SourcePath);
                foreach (string file in cached)
                    fileSystem.PutFile(file, project.SourcePath, Path.GetFileName(file));

                if (project.Source == ProjectSource.RemoteMemory)
                {
                    this.Controller.UnloadProject(project.Name);
                    this.Controller.Handle.LoadProject(project.Repository.Location + "/", project.Name);
                }
            }

            foreach (GplFile file in project.Files)
                file.IsModified = false;
            project.SetModified(false);
        }

        private void DeleteSource(GplProject project)
        {
            if (project.Source == ProjectSource.Local)
            {
                if (Directory.Exists(project.SourcePath))
                    Directory.Delete(project.SourcePath, true);
            }
            else
            {
                if (project.Source == ProjectSource.RemoteMemory)
                    this.Controller.UnloadProject(project.Name);
                this.Controller.FileSystem.RemoveFolder(project.SourcePath, true);
            }
        }

        private void CopyFiles(string sourceFolder, string destinationFolder)
        {
            Directory.CreateDirectory(destinationFolder);
            foreach (string file in Directory.GetFiles(sourceFolder))
                File.Copy(file, Path.Combine(destinationFolder, Path.GetFileName(file)), true);
        }

        private void DeleteCache(ProjectRepository repository)
        {
            string folder;
            lock (this.lockObject)
            {
                if (!this.cacheFolders.TryGetValue(repository, out folder))
                    return;
                this.cacheFolders.Remove(repository);
            }
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }

        /// <summary>Adds the controller's flash and memory repositories on connect and removes them on disconnect.</summary>
        private void Controller_ConnectionStateChanged(bool isConnected)
        {
            ProjectRepository[] remote;
            lock (this.lockObject)
            {
                remote = this.repositories.Where(r => r.Source != ProjectSource.Local).ToArray();
                foreach (var repository in remote)
                    this.repositories.Remove(repository);
            }
            foreach (var repository in remote)
                this.DeleteCache(repository);

            if (isConnected)
            {
                this.AddRepository(new ProjectRepository("Flash", FlashProjectFolder, ProjectSource.RemoteFlash, true));
                this.AddRepository(new ProjectRepository("Memory", MemoryProjectFolder, ProjectSource.RemoteMemory, true));
            }
            this.OnPropertyChanged(nameof(this.Repositories));
            this.OnPropertyChanged(nameof(this.Projects));
        }

        #endregion
    }
}
