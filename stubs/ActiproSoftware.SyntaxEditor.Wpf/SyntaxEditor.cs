// Stand-in for the ActiproSoftware SyntaxEditor for WPF library: only the members this project's callers use; shows and edits its document's text in a WPF TextBox, highlights, outlines and parses nothing.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Implementation;
using ActiproSoftware.Text.Tagging.Implementation;
using ActiproSoftware.Windows.Input;

[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/syntaxeditor", "ActiproSoftware.Windows.Controls.SyntaxEditor")]

namespace ActiproSoftware.Windows.Controls.SyntaxEditor {
	public enum HitTestResultType { None, ViewMarginItem }
	public enum PasteDragDropAction { Paste, DragOver, DragDrop }
	public enum TextViewVerticalAnchorPlacement { Center }

	public interface ITextViewLine { TextPositionRange PositionRange { get; } TextPosition StartPosition { get; } }
	public interface IEditorViewMargin { string Key { get; } }
	public interface IHitTestResult { HitTestResultType Type { get; } IEditorViewMargin ViewMargin { get; } ITextViewLine ViewLine { get; } int Offset { get; } }
	public interface IDelimiterAutoCompleter { }

	public class TextViewScrollState {
		/// <summary>
		/// Only the position is kept here; the placement and both offsets are ignored, unlike the
		/// library.
		/// </summary>
		public TextViewScrollState(TextPosition position, TextViewVerticalAnchorPlacement placement, double verticalAnchorOffset, double horizontalAmount) { Position = position; }
		internal TextPosition Position { get; }
	}

	// Brings a line of the editor's text box into view once the box has laid its lines out.
	public class TextViewScroller {
		private readonly SyntaxEditor editor;
		internal TextViewScroller(SyntaxEditor editor) { this.editor = editor; }
		/// <summary>
		/// This only brings the caret's line into view, while the library's centres it.
		/// </summary>
		public void ScrollLineToVisibleMiddle() => ScrollToCaret();
		public void ScrollTo(TextViewScrollState scrollState) => ScrollToLine(() => scrollState.Position.Line);
		public void ScrollToCaret() => ScrollToLine(() => editor.TextBox.GetLineIndexFromCharacterIndex(editor.TextBox.CaretIndex));

		private void ScrollToLine(Func<int> line) => editor.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() => {
			int index = line();
			if (index >= 0 && index < editor.TextBox.LineCount) editor.TextBox.ScrollToLine(index);
		}));
	}

	// The selection and caret are the text box's own.
	public class EditorSelection {
		internal EditorSelection(IEditorView view) { this.view = view; }
		private readonly IEditorView view;
		private TextBox TextBox => view.SyntaxEditor.TextBox;
		public int StartOffset { get => TextBox.SelectionStart; set => TextBox.Select(value, 0); }
		public int EndOffset { get => TextBox.SelectionStart + TextBox.SelectionLength; set { int start = TextBox.SelectionStart; TextBox.Select(Math.Min(start, value), Math.Abs(value - start)); } }
		public int CaretOffset { get => TextBox.CaretIndex; set => TextBox.Select(value, 0); }
		public TextPosition StartPosition { get => view.CurrentSnapshot.OffsetToPosition(StartOffset); set => CaretOffset = view.CurrentSnapshot.PositionToOffset(value); }
		public TextSnapshotOffset EndSnapshotOffset => new TextSnapshotOffset(view.CurrentSnapshot, EndOffset);
		internal TextSnapshotRange SnapshotRange => new TextSnapshotRange(view.CurrentSnapshot, Math.Min(StartOffset, view.CurrentSnapshot.Length), Math.Min(EndOffset, view.CurrentSnapshot.Length));
	}

	public interface IEditorView {
		SyntaxEditor SyntaxEditor { get; }
		FrameworkElement VisualElement { get; }
		ITextSnapshot CurrentSnapshot { get; }
		EditorSelection Selection { get; }
		string SelectedText { get; }
		TextViewScroller Scroller { get; }
		IList<ITextViewLine> VisibleViewLines { get; }
		event EventHandler<TextViewTextAreaLayoutEventArgs> TextAreaLayout;
		event EventHandler<EditorViewSelectionEventArgs> SelectionChanged;
		void InsertSurroundingText(string preText, string postText);
		void ReplaceSelectedText(ITextChangeType type, string text);
	}

	internal class EditorView : IEditorView {
		public EditorView(SyntaxEditor editor) { SyntaxEditor = editor; Selection = new EditorSelection(this); Scroller = new TextViewScroller(editor); }
		public SyntaxEditor SyntaxEditor { get; }
		public FrameworkElement VisualElement => SyntaxEditor;
		public ITextSnapshot CurrentSnapshot => SyntaxEditor.Document.CurrentSnapshot;
		public EditorSelection Selection { get; }
		public string SelectedText => Selection.SnapshotRange.Text;
		public TextViewScroller Scroller { get; }
		/// <summary>
		/// This is always empty in this stub, while the library's lists the lines now in view.
		/// </summary>
		public IList<ITextViewLine> VisibleViewLines { get; } = new List<ITextViewLine>();
		public event EventHandler<TextViewTextAreaLayoutEventArgs> TextAreaLayout;
		public event EventHandler<EditorViewSelectionEventArgs> SelectionChanged;
		internal void OnTextAreaLayout() => TextAreaLayout?.Invoke(this, new TextViewTextAreaLayoutEventArgs());
		internal void OnSelectionChanged(EditorViewSelectionEventArgs e) => SelectionChanged?.Invoke(this, e);
		/// <summary>
		/// Both texts go in together at the selection start, while the library's wraps the
		/// selection in them.
		/// </summary>
		public void InsertSurroundingText(string preText, string postText) => SyntaxEditor.Document.InsertText(TextChangeTypes.Paste, Selection.StartOffset, preText + postText);
		public void ReplaceSelectedText(ITextChangeType type, string text) {
			ITextChange change = SyntaxEditor.Document.CreateTextChange(type, null);
			change.ReplaceText(Selection.SnapshotRange, text ?? string.Empty);
			change.Apply();
		}
	}

	public interface IEditorViewPointerInputEventSink {
		void NotifyPointerEntered(IEditorView view, InputPointerEventArgs e);
		void NotifyPointerExited(IEditorView view, InputPointerEventArgs e);
		void NotifyPointerHovered(IEditorView view, InputPointerEventArgs e);
		void NotifyPointerMoved(IEditorView view, InputPointerEventArgs e);
		void NotifyPointerPressed(IEditorView view, InputPointerButtonEventArgs e);
		void NotifyPointerReleased(IEditorView view, InputPointerButtonEventArgs e);
		void NotifyPointerWheel(IEditorView view, InputPointerWheelEventArgs e);
	}

	public class IndicatorClass<T> {
		private readonly List<(TextSnapshotRange Range, T Tag)> instances = new List<(TextSnapshotRange, T)>();
		public int Count => instances.Count;
		public IEnumerable<(TextSnapshotRange VersionRange, T Tag)> GetInstances() => instances;
		public void Clear() => instances.Clear();
		public void SetInstance(TextSnapshotRange range) { instances.Clear(); instances.Add((range, default)); }
		public void Toggle(TextSnapshotRange range, T tag) { if (instances.RemoveAll(i => i.Range.StartOffset == range.StartOffset) == 0) instances.Add((range, tag)); }
	}

	public class IndicatorManager {
		public IndicatorClass<BreakpointIndicatorTag> Breakpoints { get; } = new IndicatorClass<BreakpointIndicatorTag>();
		public IndicatorClass<object> CurrentStatement { get; } = new IndicatorClass<object>();
	}

	/// <summary>
	/// This does nothing in this stub, while the library's sets each outlining node to its default
	/// expansion.
	/// </summary>
	public class OutliningManager { public void ApplyDefaultOutliningExpansion() { } }

	public interface IEditorDocument : ICodeDocument {
		IndicatorManager IndicatorManager { get; }
		OutliningManager OutliningManager { get; }
		void InsertText(ITextChangeType type, int offset, string text);
		void LoadFile(string path);
		void SaveFile(string path, LineTerminator lineTerminator);
		void QueueParseRequest();
		void SetHeaderAndFooterText(string headerText, string footerText);
	}

	// The editor's lines end in a single line feed, as the program's offsets count them.
	internal class SyntaxEditorDocument : EditorDocument, IEditorDocument {
		public override void SetText(string text) => base.SetText(text?.Replace("\r\n", "\n"));
		public IndicatorManager IndicatorManager { get; } = new IndicatorManager();
		public OutliningManager OutliningManager { get; } = new OutliningManager();
		/// <summary>
		/// This does nothing in this stub, while the library's sets hidden text that is parsed
		/// before and after the document's own.
		/// </summary>
		public void SetHeaderAndFooterText(string headerText, string footerText) { }
	}

	public class HitTestResult : IHitTestResult {
		public HitTestResultType Type { get; set; }
		public IEditorViewMargin ViewMargin { get; set; }
		public ITextViewLine ViewLine { get; set; }
		public int Offset { get; set; }
	}

	public class EditorSnapshotChangedEventArgs : EventArgs {
		public EditorSnapshotChangedEventArgs(ITextSnapshot newSnapshot) { NewSnapshot = newSnapshot; }
		public ITextSnapshot NewSnapshot { get; }
	}

	public class EditorViewSelectionEventArgs : EventArgs { }

	public class TextViewTextAreaLayoutEventArgs : EventArgs { }

	public class PasteDragDropEventArgs : EventArgs {
		public PasteDragDropEventArgs(PasteDragDropAction action, DragEventArgs dragEventArgs) { Action = action; DragEventArgs = dragEventArgs; }
		public PasteDragDropAction Action { get; }
		public DragEventArgs DragEventArgs { get; }
	}

	public class KeyChordGesture : KeyGesture {
		/// <summary>
		/// The second key is dropped, so the gesture fires on the first key alone, unlike the
		/// library's two-key chord.
		/// </summary>
		public KeyChordGesture(ModifierKeys modifiers, Key firstKey, Key secondKey) : base(firstKey, modifiers) { }
	}

	public static class EditorCommands {
		public static readonly ICommand CommentLines = new RoutedUICommand("Comment Lines", nameof(CommentLines), typeof(EditorCommands));
		public static readonly ICommand UncommentLines = new RoutedUICommand("Uncomment Lines", nameof(UncommentLines), typeof(EditorCommands));
		public static readonly ICommand FormatDocument = new RoutedUICommand("Format Document", nameof(FormatDocument), typeof(EditorCommands));
		public static readonly ICommand FormatSelection = new RoutedUICommand("Format Selection", nameof(FormatSelection), typeof(EditorCommands));
	}

	// The document's text is shown and edited in a TextBox; each edit in the box becomes the document's new snapshot,
	// and each change of the document's text is shown in the box. Enter and pasted text bring single line feeds, as the
	// document holds them. A selection made by the program shows while the focus is elsewhere. Zoom scales the font;
	// the margins draw nothing.
	public class SyntaxEditor : ContentControl {
		public static readonly DependencyProperty IsLineNumberMarginVisibleProperty = DependencyProperty.Register(nameof(IsLineNumberMarginVisible), typeof(bool), typeof(SyntaxEditor));
		public static readonly DependencyProperty LineNumberMarginBackgroundProperty = DependencyProperty.Register(nameof(LineNumberMarginBackground), typeof(Brush), typeof(SyntaxEditor));
		public static readonly DependencyProperty OutliningMarginBackgroundProperty = DependencyProperty.Register(nameof(OutliningMarginBackground), typeof(Brush), typeof(SyntaxEditor));
		public static readonly DependencyProperty SelectionMarginBackgroundProperty = DependencyProperty.Register(nameof(SelectionMarginBackground), typeof(Brush), typeof(SyntaxEditor));
		public static readonly DependencyProperty ZoomLevelProperty = DependencyProperty.Register(nameof(ZoomLevel), typeof(double), typeof(SyntaxEditor), new PropertyMetadata(1.0, OnZoomLevelChanged, (d, value) => Math.Max((double)value, 0.2)));
		public static readonly DependencyProperty ZoomLevelIncrementProperty = DependencyProperty.Register(nameof(ZoomLevelIncrement), typeof(double), typeof(SyntaxEditor), new PropertyMetadata(0.1));
		private readonly EditorView view;
		private readonly double fontSize;
		private IEditorDocument document;
		private bool userInterfaceUpdatePending;
		private bool showingDocumentText;

		public SyntaxEditor() {
			TextBox = new TextBox { AcceptsReturn = true, AcceptsTab = true, TextWrapping = TextWrapping.NoWrap, FontFamily = new FontFamily("Consolas, Courier New"),
				HorizontalScrollBarVisibility = ScrollBarVisibility.Auto, VerticalScrollBarVisibility = ScrollBarVisibility.Auto, IsInactiveSelectionHighlightEnabled = true };
			TextBox.SetBinding(BackgroundProperty, new Binding(nameof(Background)) { Source = this });
			TextBox.SetBinding(ContextMenuProperty, new Binding(nameof(ContextMenu)) { Source = this });
			TextBox.TextChanged += OnTextBoxTextChanged;
			TextBox.SelectionChanged += OnTextBoxSelectionChanged;
			TextBox.PreviewKeyDown += OnTextBoxPreviewKeyDown;
			DataObject.AddPastingHandler(TextBox, OnTextBoxPasting);
			TextBox.PreviewDragOver += OnTextBoxDragOverOrDrop;
			TextBox.PreviewDrop += OnTextBoxDragOverOrDrop;
			Background = SystemColors.WindowBrush;
			fontSize = TextBox.FontSize;
			Content = TextBox;
			ActiveView = view = new EditorView(this);
			Document = new SyntaxEditorDocument();
		}

		internal TextBox TextBox { get; }

		public IEditorDocument Document {
			get => document;
			set {
				if (document is EditorDocument previous) { previous.TextChanged -= OnDocumentTextChanged; previous.IsModifiedChanged -= OnDocumentIsModifiedChanged; }
				document = value;
				if (document is EditorDocument current) { current.TextChanged += OnDocumentTextChanged; current.IsModifiedChanged += OnDocumentIsModifiedChanged; }
				OnDocumentTextChanged(document, EventArgs.Empty);
			}
		}

		public IEditorView ActiveView { get; }
		public bool IsLineNumberMarginVisible { get => (bool)GetValue(IsLineNumberMarginVisibleProperty); set => SetValue(IsLineNumberMarginVisibleProperty, value); }
		public Brush LineNumberMarginBackground { get => (Brush)GetValue(LineNumberMarginBackgroundProperty); set => SetValue(LineNumberMarginBackgroundProperty, value); }
		public Brush OutliningMarginBackground { get => (Brush)GetValue(OutliningMarginBackgroundProperty); set => SetValue(OutliningMarginBackgroundProperty, value); }
		public Brush SelectionMarginBackground { get => (Brush)GetValue(SelectionMarginBackgroundProperty); set => SetValue(SelectionMarginBackgroundProperty, value); }
		public double ZoomLevel { get => (double)GetValue(ZoomLevelProperty); set => SetValue(ZoomLevelProperty, value); }
		public double ZoomLevelIncrement { get => (double)GetValue(ZoomLevelIncrementProperty); set => SetValue(ZoomLevelIncrementProperty, value); }
		public event EventHandler<EditorSnapshotChangedEventArgs> DocumentTextChanged;
		public event RoutedEventHandler DocumentIsModifiedChanged;
		public event RoutedEventHandler DocumentParseDataChanged;
		public event RoutedEventHandler UserInterfaceUpdate;
		public event EventHandler<EditorViewSelectionEventArgs> ViewSelectionChanged;
		public event EventHandler<PasteDragDropEventArgs> PasteDragDrop;
		// The offset is the caret position nearest the point: after a character when the point is past its middle.
		public IHitTestResult HitTest(Point point) {
			Point at = TranslatePoint(point, TextBox);
			string text = TextBox.Text;
			int offset = TextBox.GetCharacterIndexFromPoint(at, true);
			if (offset < 0) offset = text.Length;
			else if (offset < text.Length && text[offset] != '\r' && text[offset] != '\n'
				&& at.X > (TextBox.GetRectFromCharacterIndex(offset).X + TextBox.GetRectFromCharacterIndex(offset, true).X) / 2) offset++;
			// Only the offset is set; the type stays None and no view line is given, unlike the
			// library.
			return new HitTestResult { Offset = offset };
		}

		protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e) {
			base.OnGotKeyboardFocus(e);
			if (e.NewFocus == this) TextBox.Focus();
		}

		private static void OnZoomLevelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			var editor = (SyntaxEditor)d;
			editor.TextBox.FontSize = editor.fontSize * (double)e.NewValue;
			editor.view.OnTextAreaLayout();
		}

		private void OnTextBoxTextChanged(object sender, TextChangedEventArgs e) {
			string text = document.CurrentSnapshot.Text;
			if (TextBox.Text == text) return;
			ITextChange change = document.CreateTextChange(TextChangeTypes.Replace, null);
			change.ReplaceText(new TextRange(0, text.Length), TextBox.Text);
			change.Apply();
		}

		private void OnTextBoxPreviewKeyDown(object sender, KeyEventArgs e) {
			if (e.Key != Key.Enter) return;
			int start = TextBox.SelectionStart;
			TextBox.SelectedText = "\n";
			TextBox.Select(start + 1, 0);
			e.Handled = true;
		}

		private static void OnTextBoxPasting(object sender, DataObjectPastingEventArgs e) {
			if (e.DataObject.GetData(DataFormats.UnicodeText) is string text && text.Contains('\r'))
				e.DataObject = new DataObject(DataFormats.UnicodeText, text.Replace("\r\n", "\n"));
		}

		// A drag over or a drop is offered to the program first: when it picks an effect, the box leaves the data alone.
		private void OnTextBoxDragOverOrDrop(object sender, DragEventArgs e) {
			DragDropEffects effects = e.Effects;
			e.Effects = DragDropEffects.None;
			PasteDragDrop?.Invoke(this, new PasteDragDropEventArgs(e.RoutedEvent == DragDrop.PreviewDropEvent ? PasteDragDropAction.DragDrop : PasteDragDropAction.DragOver, e));
			if (e.Effects != DragDropEffects.None) e.Handled = true;
			else e.Effects = effects;
		}

		private void OnTextBoxSelectionChanged(object sender, RoutedEventArgs e) {
			if (showingDocumentText) return;
			var args = new EditorViewSelectionEventArgs();
			view.OnSelectionChanged(args);
			ViewSelectionChanged?.Invoke(this, args);
		}

		// A change made by the program (load, set, insert, replace) is shown in the box with the caret kept where it was,
		// raising one selection change; the user interface update follows once the dispatcher is idle.
		private void OnDocumentTextChanged(object sender, EventArgs e) {
			ITextSnapshot snapshot = document.CurrentSnapshot;
			if (TextBox.Text != snapshot.Text) {
				int caret = TextBox.CaretIndex;
				showingDocumentText = true;
				TextBox.Text = snapshot.Text;
				TextBox.CaretIndex = Math.Min(caret, snapshot.Length);
				showingDocumentText = false;
				OnTextBoxSelectionChanged(TextBox, null);
			}
			DocumentTextChanged?.Invoke(this, new EditorSnapshotChangedEventArgs(snapshot));
			if (userInterfaceUpdatePending) return;
			userInterfaceUpdatePending = true;
			Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => {
				userInterfaceUpdatePending = false;
				UserInterfaceUpdate?.Invoke(this, new RoutedEventArgs());
			}));
		}

		private void OnDocumentIsModifiedChanged(object sender, EventArgs e) => DocumentIsModifiedChanged?.Invoke(this, new RoutedEventArgs());
	}

	public class NavigableSymbolSelector : Control {
		public static readonly DependencyProperty SyntaxEditorProperty = DependencyProperty.Register(nameof(SyntaxEditor), typeof(SyntaxEditor), typeof(NavigableSymbolSelector));
		public SyntaxEditor SyntaxEditor { get => (SyntaxEditor)GetValue(SyntaxEditorProperty); set => SetValue(SyntaxEditorProperty, value); }
		public bool AreMemberSymbolsSupported { get; set; }
	}

	public class TextViewTaggerProvider<T> {
		public TextViewTaggerProvider(Type taggerType) { }
	}

	public class DelimiterHighlightTagger { }
	public class WordHighlightTagger { }

	public static class SyntaxLanguageEditorExtensions {
		public static void RegisterDelimiterAutoCompleter(this ISyntaxLanguage language, IDelimiterAutoCompleter autoCompleter) => language.RegisterService(autoCompleter);
	}
}

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting {
	public interface IHighlightingStyleRegistry { }
}
