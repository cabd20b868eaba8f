using System.Collections.Generic;
using System.Linq;
using Ralvenia.Common.Communication.Managers.Projects;

namespace Ralvenia.Wpf.Common.Resources.Services.Compilation
{
    /// <summary>
    /// The parse state of the code files of one tracked project.
    /// </summary>
    public class ProjectCompilationInformation
    {
        private readonly Dictionary<GplFile, ParseInformation> files = new Dictionary<GplFile, ParseInformation>();

        public GplProject Project { get; private set; }

        /// <summary>True once every tracked file has parser output.</summary>
        public bool IsCompiled
        {
            get { lock (files) { return files.Values.All(f => f.Output != null); } }
        }

        public ParseInformation[] Files
        {
            get { lock (files) { return files.Values.ToArray(); } }
        }

        public ProjectCompilationInformation(GplProject project)
        {
            Project = project;
        }

        /// <summary>Gets the parse data of a file, or null when the file is not tracked.</summary>
        public ParseInformation GetParseData(GplFile file)
        {
            lock (files)
            {
                return files.TryGetValue(file, out ParseInformation information) ? information : null;
            }
        }

        internal void Add(ParseInformation information)
        {
            lock (files) { files[information.File] = information; }
        }

        internal void Remove(GplFile file)
        {
            lock (files) { files.Remove(file); }
        }
    }
}
