namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
	/// <summary>Specifies the kind of a type member declaration.</summary>
	public enum TypeMemberDeclarationKind
	{
		Field, Constant, Method, Constructor, Destructor, Property, Event, Operator, EnumerationMember, FixedSizeBuffer,
	}
}
