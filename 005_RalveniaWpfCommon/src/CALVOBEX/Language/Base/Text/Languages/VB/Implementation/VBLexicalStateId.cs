using ActiproSoftware.Text.Lexing;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.VB.Implementation
{
	/// <summary>Provides the lexical state ids of the Visual Basic lexer.</summary>
	public class VBLexicalStateId : ILexicalStateIdProvider
	{
		public const int Default = 0;
		public const int DocumentationComment = 1;
		public const int PreprocessorDirective = 2;
		public const int ImportsXmlNamespaceClause = 3;

		/// <summary>
		/// States run from 0 to 3 without gaps. MaxId must follow any state added past
		/// ImportsXmlNamespaceClause.
		/// </summary>
		public int MinId => Default;
		public int MaxId => ImportsXmlNamespaceClause;

		public string GetDescription(int id)
		{
			switch (id)
			{
				case Default: return nameof(Default);
				case DocumentationComment: return nameof(DocumentationComment);
				case PreprocessorDirective: return nameof(PreprocessorDirective);
				case ImportsXmlNamespaceClause: return nameof(ImportsXmlNamespaceClause);
				// Ids outside the range have no description.
				default: return null;
			}
		}
	}
}
