using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Implementation;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.Gpl.Implementation
{
	/// <summary>Completes <c>'''</c> documentation comments of the robot language.</summary>
	public class GplDocumentationCommentAutoCompleter : DocumentationCommentAutoCompleterBase
	{
	}
}
