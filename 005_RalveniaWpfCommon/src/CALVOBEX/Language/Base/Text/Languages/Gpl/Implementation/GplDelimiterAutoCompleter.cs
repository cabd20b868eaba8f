using ActiproSoftware.Windows.Controls.SyntaxEditor;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.Gpl.Implementation
{
	/// <summary>Completes the closing delimiters (parentheses, braces, quotes) of the robot language as the opening one is typed.</summary>
	public class GplDelimiterAutoCompleter : IDelimiterAutoCompleter
	{
	}
}
