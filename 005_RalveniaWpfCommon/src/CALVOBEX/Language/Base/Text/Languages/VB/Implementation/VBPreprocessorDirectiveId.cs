using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.VB.Implementation
{
	/// <summary>Provides the AST node ids of the Visual Basic preprocessor directives that the token reader collects.</summary>
	public static class VBPreprocessorDirectiveId
	{
		public const int Region = DotNetAstNodeId.RegionPreprocessorDirective;
	}
}
