namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
	/// <summary>Specifies the kind of a type declaration.</summary>
	public enum TypeDeclarationKind
	{
		Class, Structure, Interface, Enumeration, Delegate,
	}
}
