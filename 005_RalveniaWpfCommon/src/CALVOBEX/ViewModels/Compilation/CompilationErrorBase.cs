using Ralvenia.Common.Communication.Managers.Projects;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Compilation
{
    /// <summary>
    /// An error listed in the compilation results, located by project, file and 1-based line.
    /// </summary>
    public abstract class CompilationErrorBase
    {
        public GplProject Project { get; private set; }
        public GplFile File { get; private set; }
        public int LineNumber { get; private set; }
        public string Description { get; private set; }

        protected CompilationErrorBase(GplProject project, GplFile file, int lineNumber, string description)
        {
            Project = project;
            File = file;
            LineNumber = lineNumber;
            Description = description;
        }
    }
}
