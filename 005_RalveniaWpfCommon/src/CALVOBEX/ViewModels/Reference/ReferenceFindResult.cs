/*
 * Extends a Gpl find result with the SourceReference behind the match. Every other argument goes
 * unchanged to the base constructor, which handles the file location and the line text.
 */
#region Uses

using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Core.Language;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Find;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Find.Gpl;

#endregion

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Reference
{
	public class ReferenceFindResult : GplFindResult
	{
		/// <summary>
		/// Set only by the constructor. It may be null, because the argument is stored without a
		/// check.
		/// </summary>
		public SourceReference Reference { get; private set; }

		public ReferenceFindResult(ILanguageService languageService, GplFindResultValidator gplFindResultValidator, GplProject project, GplFile file,
			string lineText, int startOffset, int length, int lineNumber, SourceReference reference)
			: base(languageService, gplFindResultValidator, project, file, lineText, startOffset, length, lineNumber)
		{
			Reference = reference;
		}
	}
}
