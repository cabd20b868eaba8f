namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection
{
	/// <summary>Provides the base requirements for a using (imports) directive.</summary>
	public interface IUsingDirective
	{
		bool IsStatic { get; }
		IQualifiedName Name { get; }
	}
}
