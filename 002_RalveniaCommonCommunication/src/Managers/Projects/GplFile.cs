using System.IO;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Managers.Projects
{
    /// <summary>
    /// One file of a project. <see cref="WorkingLines"/> holds the text being edited; a change
    /// marks the file modified until the project is saved.
    /// </summary>
    public class GplFile : NotifierBase
    {
        private string name;
        private bool isModified;
        private string[] workingLines;

        /// <summary>The project the file belongs to.</summary>
        public GplProject Project { get; private set; }

        /// <summary>The file name with its extension, e.g. "Main.gpl".</summary>
        public string Name
        {
            get { return this.name; }
            internal set
            {
                if (this.UpdateValue(value, ref this.name, "Name"))
                {
                    this.Kind = GetFileType(value);
                    this.OnPropertyChanged("Kind");
                    this.OnPropertyChanged("BaseName");
                }
            }
        }

        /// <summary>The file name without its extension.</summary>
        public string BaseName => Path.GetFileNameWithoutExtension(this.name);

        /// <summary>The kind of file, taken from its extension.</summary>
        public GplFileType Kind { get; private set; }

        /// <summary>The path of the file's cached copy.</summary>
        public string FullPath => Path.Combine(this.Project.CachePath, this.name);

        public bool IsModified
        {
            get { return this.isModified; }
            set
            {
                if (this.UpdateValue(value, ref this.isModified, "IsModified") && value)
                    this.Project.OnFileModified();
            }
        }

        /// <summary>The lines being edited; null until the file is loaded.</summary>
        public string[] WorkingLines
        {
            get { return this.workingLines; }
            set { this.UpdateValue(value, ref this.workingLines, "WorkingLines"); }
        }

        public GplFile(GplProject project, string name)
        {
            this.Project = project;
            this.Name = name;
        }

        /// <summary>Maps a file extension to its kind; unknown extensions give <see cref="GplFileType.Unknown"/>.</summary>
        public static GplFileType GetFileType(string fileName)
        {
            switch (Path.GetExtension(fileName ?? string.Empty).ToLowerInvariant())
            {
                case ".gpr": return GplFileType.ProjectManifest;
                case ".gpl": return GplFileType.Code;
                case ".gpo": return GplFileType.Object;
                case ".gpp": return GplFileType.Protected;
                case ".flow": return GplFileType.Sequence;
                case ".scene": return GplFileType.Scene;
                case ".log": return GplFileType.CompileLog;
                default: return GplFileType.Unknown;
            }
        }

        public override string ToString()
        {
            return this.name;
        }
    }
}
