// Stand-in for the ActiproSoftware SyntaxEditor for WPF library (IntelliPrompt): only the members this project's callers use; shows nothing.
using System;
using System.Collections.Generic;
using System.Net;
using System.Windows.Media;
using ActiproSoftware.Text;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting;
using ActiproSoftware.Windows.Media;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt {
	public interface IContentProvider { object GetContent(); }
	public interface IParameterizedContentProvider : IContentProvider { }
	public interface ICodeSnippetMetadata { string Title { get; } string Description { get; } }
	public interface ICompletionItem { }
	public interface ICompletionSession { void SortItems(); }
	public interface INavigableRequestContext { }
	public enum CommonImageKind { CDataBreak, Comment, Macro }

	public interface INavigableSymbol {
		TextSnapshotRange SnapshotRange { get; }
		TextSnapshotOffset? NavigationSnapshotOffset { get; }
		IContentProvider ContentProvider { get; }
	}

	public interface INavigableSymbolSet : IEnumerable<INavigableSymbol> { }

	public interface INavigableSymbolProvider {
		INavigableSymbolSet GetSymbols(INavigableRequestContext context, TextSnapshotOffset snapshotOffset, INavigableSymbol parentSymbol);
	}

}

namespace ActiproSoftware.Windows.Controls.SyntaxEditor {
	public static class SyntaxLanguageIntelliPromptExtensions {
		public static void RegisterNavigableSymbolProvider(this ISyntaxLanguage language, INavigableSymbolProvider provider) => language.RegisterService(provider);
		public static INavigableSymbolProvider GetNavigableSymbolProvider(this ISyntaxLanguage language) => language.GetService<INavigableSymbolProvider>();
	}
}

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Shared.Implementation {
	public static class NavigableRequestContexts {
		public static readonly INavigableRequestContext NavigableSymbolSelector = new Context();
		private class Context : INavigableRequestContext { }
	}

	public class NavigableSymbolContentProviderComparer : IComparer<INavigableSymbol> {
		public int Compare(INavigableSymbol x, INavigableSymbol y) => string.Compare(x?.ContentProvider?.GetContent()?.ToString(), y?.ContentProvider?.GetContent()?.ToString(), StringComparison.OrdinalIgnoreCase);
	}
}

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation {
	public class HtmlContentProvider : IContentProvider {
		private readonly string htmlSnippet;
		public HtmlContentProvider(string htmlSnippet) { this.htmlSnippet = htmlSnippet; }
		public Color? BackgroundColorHint { get; set; }
		public object GetContent() => htmlSnippet;
		public static string Escape(string text) => WebUtility.HtmlEncode(text);
		/// <summary>
		/// These four ignore the registry and return fixed colours, while the library reads each
		/// colour from its highlighting styles.
		/// </summary>
		public static Color GetCommentForegroundColor(IHighlightingStyleRegistry registry) => Colors.Green;
		public static Color GetKeywordForegroundColor(IHighlightingStyleRegistry registry) => Colors.Blue;
		public static Color GetNeutralForegroundColor(IHighlightingStyleRegistry registry) => Colors.Gray;
		public static Color GetTypeNameForegroundColor(IHighlightingStyleRegistry registry) => Colors.Teal;
	}

	public class NavigableSymbol : INavigableSymbol {
		public TextSnapshotRange SnapshotRange { get; set; }
		public TextSnapshotOffset? NavigationSnapshotOffset { get; set; }
		public IContentProvider ContentProvider { get; set; }
	}

	public class NavigableSymbolSet : List<INavigableSymbol>, INavigableSymbolSet {
		public NavigableSymbolSet() { }
		public NavigableSymbolSet(IEnumerable<INavigableSymbol> symbols) : base(symbols) { }
	}

	public class CommonImageSourceProvider : IImageSourceProvider {
		public CommonImageSourceProvider(CommonImageKind kind) { }
	}

	public class CompletionItem : ICompletionItem {
		/// <summary>
		/// This stub drops every argument, while the library's item keeps its text, image and
		/// description.
		/// </summary>
		public CompletionItem(string text, IImageSourceProvider imageSourceProvider, IContentProvider descriptionProvider, string autoCompletePreText, string autoCompletePostText) { }
	}

	public abstract class CompletionProviderBase {
		protected CompletionProviderBase(string key) { }
	}

	public class CodeSnippetProvider {
		public CodeSnippetProvider(string key) { }
		protected virtual TextSnapshotRange GetPossibleShortcutSnapshotRange(TextSnapshotOffset snapshotOffset) => new TextSnapshotRange(snapshotOffset.Snapshot, snapshotOffset.Offset);
	}

	public class CollapsedRegionQuickInfoProvider { }
	public class SquiggleTagQuickInfoProvider { }
}
