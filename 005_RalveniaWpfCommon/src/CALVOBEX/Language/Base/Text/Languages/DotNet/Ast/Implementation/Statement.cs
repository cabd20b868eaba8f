namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
	/// <summary>Represents a statement.</summary>
	public abstract class Statement : ActiproSoftware.Text.Parsing.Implementation.AstNodeBase
	{
	}
}
