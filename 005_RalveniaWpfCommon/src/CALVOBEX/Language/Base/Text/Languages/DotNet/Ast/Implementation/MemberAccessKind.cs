namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
	/// <summary>Specifies the kind of a member access.</summary>
	public enum MemberAccessKind
	{
		Default, Global, BaseType, NullConditional, PointerDereference,
	}
}
