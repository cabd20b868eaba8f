namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection
{
	/// <summary>Provides the base requirements for a using directive that defines an alias.</summary>
	public interface IAliasedUsingDirective : IUsingDirective
	{
		string Alias { get; }
	}
}
