namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection
{
	/// <summary>Specifies the access of a type.</summary>
	public enum TypeAccess
	{
		Public, Assembly, Family, FamilyOrAssembly, Private,
	}
}
