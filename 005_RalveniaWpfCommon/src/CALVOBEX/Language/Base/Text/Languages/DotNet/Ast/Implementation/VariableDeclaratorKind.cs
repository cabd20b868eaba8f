namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
	/// <summary>Specifies the kind of a variable declarator.</summary>
	public enum VariableDeclaratorKind
	{
		Default, Constant,
	}
}
