using System;
using ActiproSoftware.Text;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using Ralvenia.Common.Core.Language;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Implementation;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.VB.Implementation;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.Gpl.Implementation
{
	/// <summary>The completion provider of the robot language: completion lists from the names that resolve at the caret.</summary>
	public class GplCompletionProvider : DotNetCompletionProviderBase
	{
		public GplCompletionProvider(ILanguageService languageService) : base("Gpl")
		{
			this.LanguageService = languageService ?? throw new ArgumentNullException(nameof(languageService));
		}

		/// <summary>Gets the language service that supplies the keyword texts.</summary>
		public ILanguageService LanguageService { get; }

		/// <summary>Creates the context at the caret, listing the names visible there and their siblings.</summary>
		protected override IDotNetContext CreateContext(IEditorView view) =>
			(view == null) ? null : new VBContextFactory().CreateContext(new TextSnapshotOffset(view.CurrentSnapshot, view.Selection.CaretOffset), DotNetContextKind.SelfAndSiblings);

		/// <summary>Completion opens as a word is typed, except inside comments and strings.</summary>
		public override bool ShouldShowForTypedWordStart(IEditorView view)
		{
			if (view == null) return false;
			int offset = view.Selection.CaretOffset;
			int tokenId = view.CurrentSnapshot.GetReader((offset > 0) ? offset - 1 : offset)?.Token?.Id ?? 0;
			return !VBTokenId.IsCommentClassificationType(tokenId) && !VBTokenId.IsStringClassificationType(tokenId);
		}
	}
}
