using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Managers.Projects
{
    /// <summary>
    /// A project: a folder holding a manifest (<see cref="ManifestName"/>) and the files it lists.
    /// Files are edited in a local cache folder (<see cref="CachePath"/>); saving copies them back
    /// to the project's source.
    /// </summary>
    public class GplProject : NotifierBase
    {
        #region Members

        /// <summary>The manifest file of every project.</summary>
        public const string ManifestName = "Project.gpr";

        private string name;
        private string entryPoint = string.Empty;
        private string[] projectLibraries = new string[0];
        private bool isCacheValid;
        private bool isModified;

        #endregion

        #region Properties

        public string Name
        {
            get { return this.name; }
            internal set { this.UpdateValue(value, ref this.name, "Name"); }
        }

        /// <summary>Same as <see cref="Name"/>.</summary>
        public string ProjectName => this.name;

        public ProjectRepository Repository { get; private set; }

        public ProjectSource Source => this.Repository.Source;

        /// <summary>The project folder in its repository (local folder or controller path).</summary>
        public string SourcePath { get; internal set; }

        /// <summary>The local folder the files are edited in.</summary>
        public string CachePath { get; internal set; }

        /// <summary>True while the cache folder holds the project's files.</summary>
        public bool IsCacheValid
        {
            get { return this.isCacheValid; }
            internal set { this.UpdateValue(value, ref this.isCacheValid, "IsCacheValid"); }
        }

        /// <summary>True when a file or a project property changed since the last save.</summary>
        public bool IsModified => this.isModified || this.Files.Any(f => f.IsModified);

        public ObservableCollection<GplFile> Files { get; private set; }

        /// <summary>Same as <see cref="Files"/>.</summary>
        public IEnumerable<GplFile> ProjectFiles => this.Files;

        /// <summary>The procedure the project starts with.</summary>
        public string EntryPoint
        {
            get { return this.entryPoint; }
            set
            {
                if (this.UpdateValue(value ?? string.Empty, ref this.entryPoint, "EntryPoint"))
                    this.SetModified(true);
            }
        }

        /// <summary>Projects this one uses, in load order.</summary>
        public string[] ProjectLibraries => this.projectLibraries.ToArray();

        /// <summary>The last write time of the cached manifest, or empty when there is none.</summary>
        public string EditDate
        {
            get
            {
                string manifest = this.CachePath == null ? null : Path.Combine(this.CachePath, ManifestName);
                return manifest != null && File.Exists(manifest) ? File.GetLastWriteTime(manifest).ToString(CultureInfo.CurrentCulture) : string.Empty;
            }
        }

        #endregion

        #region Constructor

        public GplProject(ProjectRepository repository, string name, string sourcePath, string cachePath)
        {
            this.Repository = repository;
            this.name = name;
            this.SourcePath = sourcePath;
            this.CachePath = cachePath;
            this.Files = new ObservableCollection<GplFile>();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Sets the entry point, the libraries and the order of the files (by name); names not in
        /// the project are ignored and files not named keep their place after the named ones.
        /// </summary>
        public void UpdateProperties(string entryPoint, string[] libraries, string[] fileOrder, bool isModified)
        {
            this.entryPoint = entryPoint ?? string.Empty;
            this.projectLibraries = (libraries ?? new string[0]).ToArray();

            int position = 0;
            foreach (string fileName in fileOrder ?? new string[0])
            {
                GplFile file = this.Files.FirstOrDefault(f => string.Compare(f.Name, fileName, true) == 0);
                if (file == null)
                    continue;
                this.Files.Move(this.Files.IndexOf(file), position++);
            }

            this.OnPropertyChanged("EntryPoint");
            this.OnPropertyChanged("ProjectLibraries");
            this.SetModified(isModified);
        }

        /// <summary>The text of a file's cached copy.</summary>
        public static string ReadFileContents(GplProject project, GplFile file)
        {
            return File.ReadAllText(Path.Combine(project.CachePath, file.Name));
        }

        public GplFile GetFile(string fileName)
        {
            return this.Files.FirstOrDefault(f => string.Compare(f.Name, fileName, true) == 0);
        }

        public override string ToString()
        {
            return this.name;
        }

        #endregion

        #region Manifest

        /// <summary>
        /// Reads the manifest of a project folder: ProjectName, ProjectStart, one ProjectSource
        /// line per file and one ProjectLibrary line per library, each as Key = "value". Without
        /// a manifest every file of the folder is taken.
        /// </summary>
        internal void LoadManifest(string folder)
        {
            string manifest = Path.Combine(folder, ManifestName);
            var fileNames = new List<string>();
            var libraries = new List<string>();
            string start = string.Empty;

            if (File.Exists(manifest))
            {
                foreach (string line in File.ReadAllLines(manifest))
                {
                    int equals = line.IndexOf('=');
                    if (equals < 0)
                        continue;
                    string key = line.Substring(0, equals).Trim();
                    string value = line.Substring(equals + 1).Trim().Trim('"');
                    if (string.Compare(key, "ProjectStart", true) == 0)
                        start = value;
                    else if (string.Compare(key, "ProjectSource", true) == 0)
                        fileNames.Add(value);
                    else if (string.Compare(key, "ProjectLibrary", true) == 0)
                        libraries.Add(value);
                }
            }
            else if (Directory.Exists(folder))
            {
                fileNames.AddRange(Directory.GetFiles(folder).Select(Path.GetFileName));
            }

            this.Files.Clear();
            foreach (string fileName in fileNames.Where(f => string.Compare(f, ManifestName, true) != 0))
                this.Files.Add(new GplFile(this, fileName));

            this.entryPoint = start;
            this.projectLibraries = libraries.ToArray();
            this.isModified = false;
            this.OnPropertyChanged("Files");
            this.OnPropertyChanged("IsModified");
        }

        /// <summary>Writes the manifest into the cache folder.</summary>
        internal void SaveManifest()
        {
            var lines = new List<string>();
            lines.Add("ProjectName = \"" + this.name + "\"");
            lines.Add("ProjectStart = \"" + this.entryPoint + "\"");
            lines.AddRange(this.Files.Select(f => "ProjectSource = \"" + f.Name + "\""));
            lines.AddRange(this.projectLibraries.Select(l => "ProjectLibrary = \"" + l + "\""));
            File.WriteAllLines(Path.Combine(this.CachePath, ManifestName), lines);
        }

        internal void SetModified(bool value)
        {
            this.isModified = value;
            this.OnPropertyChanged("IsModified");
        }

        internal void OnFileModified()
        {
            this.OnPropertyChanged("IsModified");
        }

        #endregion
    }
}
