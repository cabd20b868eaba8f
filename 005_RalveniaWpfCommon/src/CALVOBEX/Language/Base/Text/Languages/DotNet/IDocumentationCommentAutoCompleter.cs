namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet
{
	/// <summary>Completes XML documentation comments as they are typed.</summary>
	public interface IDocumentationCommentAutoCompleter
	{
		bool IsEndTagCompletionEnabled { get; set; }
		bool IsNewLineGenerationEnabled { get; set; }
		bool IsStubGenerationEnabled { get; set; }
	}
}
