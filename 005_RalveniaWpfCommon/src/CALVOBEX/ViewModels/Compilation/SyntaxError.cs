using ActiproSoftware.Text.Parsing;
using Ralvenia.Common.Communication.Managers.Projects;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Compilation
{
    /// <summary>
    /// A parse error found by the editor's parser; the line is the 1-based start line of the error.
    /// </summary>
    public class SyntaxError : CompilationErrorBase
    {
        public IParseError Error { get; private set; }

        public SyntaxError(GplProject project, GplFile file, IParseError error)
            : base(project, file, error.PositionRange.StartPosition.Line + 1, error.Description)
        {
            Error = error;
        }
    }
}
