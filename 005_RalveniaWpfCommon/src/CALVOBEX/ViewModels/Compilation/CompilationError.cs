using Ralvenia.Common.Communication.Managers.Projects;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Compilation
{
    /// <summary>
    /// An error reported by the controller's compiler for a line of a project file.
    /// </summary>
    public class CompilationError : CompilationErrorBase
    {
        public CompilationError(GplProject project, GplFile file, int lineNumber, string description)
            : base(project, file, lineNumber, description)
        {
        }
    }
}
