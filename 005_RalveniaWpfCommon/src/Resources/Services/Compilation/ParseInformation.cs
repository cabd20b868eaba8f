/*
 * Keeps the latest parse state of one GplFile: on completion, a .NET result's syntax tree becomes
 * Output, then ParseCompleted receives this object.
 */
using ActiproSoftware.Text;
using ActiproSoftware.Text.Parsing;
using ActiproSoftware.Text.Parsing.LLParser;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation;
using System;

namespace Ralvenia.Wpf.Common.Resources.Services.Compilation
{
    public class ParseInformation : IParseTarget
    {
        public Action<ParseInformation> ParseCompleted { get; set; }

        public GplFile File { get; private set; }
        public Guid UniqueId { get; private set; }

        public CompilationUnit Output { get; set; }
        public ITextSnapshot Snapshot { get; set; }

        public bool IsBeingEdited { get; set; }
        public ParseInformation(GplFile file)
        {
            File = file;
            // Each instance gets its own identity, even for the same file.
            UniqueId = Guid.NewGuid();
        }

        public void NotifyParseComplete(IParseRequest request, IParseData result)
        {
            if (result is IDotNetParseData dotNetParseData)
            {
                // Output becomes null if the AST is not a CompilationUnit; other result types
                // leave Output unchanged.
                Output = ((ILLParseData)dotNetParseData)?.Ast as CompilationUnit;
            }
            // Runs even when Output was not updated.
            ParseCompleted?.Invoke(this);
        }
    }
}
