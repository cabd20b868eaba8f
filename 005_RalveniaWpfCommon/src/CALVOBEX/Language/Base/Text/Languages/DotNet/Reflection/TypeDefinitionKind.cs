namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection
{
	/// <summary>Specifies the kind of a type definition.</summary>
	public enum TypeDefinitionKind
	{
		Unknown, Class, Structure, Interface, Enumeration, Delegate,
	}
}
