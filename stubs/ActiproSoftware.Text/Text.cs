// Stand-in for the ActiproSoftware text/parsing framework (ActiproSoftware.Text): only the members this project's callers use; holds no logic.
using System;
using System.Collections.Generic;
using System.Linq;
using ActiproSoftware.Text.Lexing;
using ActiproSoftware.Text.Parsing;
using ActiproSoftware.Text.Utility;

namespace ActiproSoftware.Text {
	public enum TextFormatMode { All, Document, Selection }
	public enum TextOffsetTrackingMode { Default, Negative }
	public enum LineTerminator { Newline }
	public enum TextChangeOffsetDelta { Span }
	public class TextChangeOptions { public TextChangeOffsetDelta OffsetDelta { get; set; } public bool RetainSelection { get; set; } }
	public interface IClassificationType { }

	public interface ITextChangeType { }
	public static class TextChangeTypes {
		public static readonly ITextChangeType AutoFormat = new ChangeType(), Paste = new ChangeType(), Replace = new ChangeType();
		private class ChangeType : ITextChangeType { }
	}

	public struct TextPosition {
		public TextPosition(int line, int character) { Line = line; Character = character; }
		public int Line { get; }
		public int Character { get; }
	}

	public struct TextRange {
		public TextRange(int offset) : this(offset, offset) { }
		public TextRange(int startOffset, int endOffset) { StartOffset = startOffset; EndOffset = endOffset; }
		public static TextRange Deleted => new TextRange(-1);
		public int StartOffset { get; }
		public int EndOffset { get; }
		public int Length => EndOffset - StartOffset;
		public int AbsoluteLength => Math.Abs(Length);
		public bool IsDeleted => StartOffset < 0;
		public bool Contains(int offset) => offset >= StartOffset && offset < EndOffset;
		public bool Contains(TextRange textRange) => textRange.StartOffset >= StartOffset && textRange.EndOffset <= EndOffset;
	}

	public struct TextPositionRange {
		public TextPositionRange(TextPosition startPosition, TextPosition endPosition) { StartPosition = startPosition; EndPosition = endPosition; }
		public TextPositionRange(int startLine, int startCharacter, int endLine, int endCharacter) : this(new TextPosition(startLine, startCharacter), new TextPosition(endLine, endCharacter)) { }
		public TextPosition StartPosition { get; }
		public TextPosition EndPosition { get; }
		public TextPosition FirstPosition => StartPosition;
		public static ITextPositionRangeCollection CreateCollection(TextPositionRange range, bool isBlock) => new TextPositionRangeCollection { range };
	}

	public interface ITextPositionRangeCollection : IList<TextPositionRange> { }
	internal class TextPositionRangeCollection : List<TextPositionRange>, ITextPositionRangeCollection { }

	public struct TextSnapshotOffset : IEquatable<TextSnapshotOffset> {
		public TextSnapshotOffset(ITextSnapshot snapshot, int offset) { Snapshot = snapshot; Offset = offset; }
		public ITextSnapshot Snapshot { get; }
		public int Offset { get; }
		public bool IsDeleted => Snapshot == null;
		public ITextSnapshotLine Line { get { int offset = Offset; return Snapshot.Lines.LastOrDefault(l => l.StartOffset <= offset); } }
		/// <summary>
		/// Clamps the offset to the new length here; the library tracks it through the text changes
		/// between snapshots, honouring the tracking mode.
		/// </summary>
		public TextSnapshotOffset TranslateTo(ITextSnapshot snapshot, TextOffsetTrackingMode trackingMode) => new TextSnapshotOffset(snapshot, Math.Min(Offset, snapshot.Length));
		public bool Equals(TextSnapshotOffset other) => Snapshot == other.Snapshot && Offset == other.Offset;
		public override bool Equals(object obj) => obj is TextSnapshotOffset o && Equals(o);
		public override int GetHashCode() => Offset;
		public static implicit operator int(TextSnapshotOffset snapshotOffset) => snapshotOffset.Offset;
		public static bool operator ==(TextSnapshotOffset a, TextSnapshotOffset b) => a.Equals(b);
		public static bool operator !=(TextSnapshotOffset a, TextSnapshotOffset b) => !a.Equals(b);
	}

	public struct TextSnapshotRange : IEquatable<TextSnapshotRange> {
		public TextSnapshotRange(ITextSnapshot snapshot, int offset) : this(snapshot, new TextRange(offset)) { }
		public TextSnapshotRange(ITextSnapshot snapshot, int startOffset, int endOffset) : this(snapshot, new TextRange(startOffset, endOffset)) { }
		public TextSnapshotRange(ITextSnapshot snapshot, TextRange textRange) { Snapshot = snapshot; TextRange = textRange; }
		public static TextSnapshotRange Deleted => new TextSnapshotRange(null, TextRange.Deleted);
		public ITextSnapshot Snapshot { get; }
		public TextRange TextRange { get; }
		public int StartOffset => TextRange.StartOffset;
		public int EndOffset => TextRange.EndOffset;
		public bool IsZeroLength => TextRange.Length == 0;
		public string Text => Snapshot?.GetSubstring(TextRange) ?? string.Empty;
		public TextPosition StartPosition => Snapshot.OffsetToPosition(StartOffset);
		public TextPosition EndPosition => Snapshot.OffsetToPosition(EndOffset);
		public ITextSnapshotLine StartLine => new TextSnapshotOffset(Snapshot, StartOffset).Line;
		/// <summary>
		/// Clamps both ends to the new length here; the library moves the range through the text
		/// changes between snapshots.
		/// </summary>
		public TextSnapshotRange Translate(ITextSnapshot snapshot) => new TextSnapshotRange(snapshot, Math.Min(StartOffset, snapshot.Length), Math.Min(EndOffset, snapshot.Length));
		public static implicit operator TextRange(TextSnapshotRange snapshotRange) => snapshotRange.TextRange;
		public bool Equals(TextSnapshotRange other) => Snapshot == other.Snapshot && StartOffset == other.StartOffset && EndOffset == other.EndOffset;
		public override bool Equals(object obj) => obj is TextSnapshotRange r && Equals(r);
		public override int GetHashCode() => StartOffset;
		public static bool operator ==(TextSnapshotRange a, TextSnapshotRange b) => a.Equals(b);
		public static bool operator !=(TextSnapshotRange a, TextSnapshotRange b) => !a.Equals(b);
	}

	public interface ITextBufferReader {
		int Offset { get; set; }
		int Length { get; }
		bool IsAtEnd { get; }
		bool IsAtStart { get; }
		bool IsWhitespaceOnlyBeforeOnLine { get; }
		char Peek();
		char PeekReverse();
		char Read();
		char ReadReverse();
		void Push();
		void Pop();
		string GetSubstring(int offset, int length);
	}

	public interface ITextSnapshotLine {
		ITextSnapshot Snapshot { get; }
		int Index { get; }
		int StartOffset { get; }
		int EndOffset { get; }
		string Text { get; }
		int FirstNonWhitespaceCharacterOffset { get; }
	}

	public interface ITextSnapshot {
		char this[int offset] { get; }
		ITextDocument Document { get; }
		int Length { get; }
		string Text { get; }
		IList<ITextSnapshotLine> Lines { get; }
		TextSnapshotRange SnapshotRange { get; }
		string GetSubstring(TextRange textRange);
		string GetSubstring(int offset, int length);
		ITextSnapshotReader GetReader(int offset);
		TextPosition OffsetToPosition(int offset);
		int PositionToOffset(TextPosition position);
		TextRange PositionRangeToTextRange(TextPositionRange positionRange);
		TextPositionRange TextRangeToPositionRange(TextRange textRange);
	}

	public interface ITextSnapshotReader {
		ITextSnapshot Snapshot { get; }
		ITextBufferReader BufferReader { get; }
		int Offset { get; set; }
		IToken Token { get; }
		string TokenText { get; }
		bool IsAtSnapshotStart { get; }
		bool IsAtSnapshotEnd { get; }
		bool IsAtSnapshotLineStart { get; }
		bool IsAtTokenStart { get; }
		bool GoToNextToken();
		bool GoToNextToken(Predicate<IToken> predicate);
		bool GoToPreviousToken();
		bool GoToPreviousToken(Predicate<IToken> predicate);
		bool GoToPreviousMatchingTokenById(int startTokenId, int endTokenId);
		IToken PeekTokenReverse();
		IToken ReadToken();
		IToken ReadTokenReverse();
		char ReadCharacterReverse();
	}

	public interface ITextChange {
		void DeleteText(TextRange textRange);
		void ReplaceText(TextRange textRange, string text);
		bool Apply();
	}

	public interface ITextDocument {
		ITextSnapshot CurrentSnapshot { get; }
		string FileName { get; set; }
		bool IsModified { get; set; }
		ITextChange CreateTextChange(ITextChangeType type, TextChangeOptions options);
		void SetText(string text);
	}

	public interface ICodeDocument : ITextDocument {
		ISyntaxLanguage Language { get; set; }
		IParseData ParseData { get; }
		Guid UniqueId { get; }
		PropertyDictionary Properties { get; }
	}

	public interface ISyntaxLanguage : IServiceLocator { }

	public interface ICodeDocumentLifecycleEventSink {
		void NotifyDocumentAttached(ICodeDocument document);
		void NotifyDocumentDetached(ICodeDocument document);
	}

	public interface ICodeDocumentPropertyChangeEventSink {
		void NotifyFileNameChanged(ICodeDocument document, StringPropertyChangedEventArgs e);
		void NotifyParseDataChanged(ICodeDocument document, ParseDataPropertyChangedEventArgs e);
	}

	public interface IExampleTextProvider { string ExampleText { get; } }

	public interface ITextFormatter {
		void Format(ITextSnapshot snapshot, ITextPositionRangeCollection selectionPositionRanges, TextFormatMode mode = TextFormatMode.Selection);
	}
}
