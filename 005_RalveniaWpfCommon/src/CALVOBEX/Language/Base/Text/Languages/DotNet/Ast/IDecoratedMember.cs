using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast
{
	/// <summary>A declaration that carries attributes, modifiers and a documentation comment.</summary>
	public interface IDecoratedMember
	{
	}
}
