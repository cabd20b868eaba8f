namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection
{
	/// <summary>Provides the base requirements for an extern alias directive.</summary>
	public interface IExternalAliasDirective
	{
		string Alias { get; }
	}
}
