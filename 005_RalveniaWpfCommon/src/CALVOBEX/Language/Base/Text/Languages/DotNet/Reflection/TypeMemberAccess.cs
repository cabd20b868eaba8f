namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection
{
	/// <summary>Specifies the access of a type member.</summary>
	public enum TypeMemberAccess
	{
		Public, Assembly, Family, FamilyOrAssembly, Private,
	}
}
