namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection
{
	/// <summary>Provides the documentation of one type or member.</summary>
	public interface IDocumentationProvider
	{
		string GetParameter(string name);
		string GetSummary();
		string GetTypeParameter(string name);
	}
}
