using System.Collections.Generic;
using ActiproSoftware.Text.Parsing.LLParser;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet
{
	/// <summary>Provides the parse data of a .NET language document: its AST, snapshot, errors and preprocessor directives.</summary>
	public interface IDotNetParseData : ILLParseData
	{
		IList<PreprocessorDirective> PreprocessorDirectives { get; }
	}
}
