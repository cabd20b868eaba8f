// Stand-in for the ActiproSoftware text/parsing framework (ActiproSoftware.Text.Implementation): only the members this project's callers use; keeps a document's text in snapshots and raises its change events, parses nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ActiproSoftware.Text.Analysis;
using ActiproSoftware.Text.Lexing;
using ActiproSoftware.Text.Parsing;
using ActiproSoftware.Text.Utility;

namespace ActiproSoftware.Text {
	public static class SyntaxLanguageExtensions {
		public static void RegisterLexer(this ISyntaxLanguage language, ILexer lexer) => language.RegisterService(lexer);
		public static void RegisterParser(this ISyntaxLanguage language, IParser parser) => language.RegisterService(parser);
		public static void RegisterTextFormatter(this ISyntaxLanguage language, ITextFormatter formatter) => language.RegisterService(formatter);
		public static void RegisterStructureMatcher(this ISyntaxLanguage language, IStructureMatcher matcher) => language.RegisterService(matcher);
		public static void RegisterAutoCorrector(this ISyntaxLanguage language, IAutoCorrector corrector) => language.RegisterService(corrector);
		public static void RegisterCodeBlockFinder(this ISyntaxLanguage language, ICodeBlockFinder finder) => language.RegisterService(finder);
		public static void RegisterIndentProvider(this ISyntaxLanguage language, IIndentProvider provider) => language.RegisterService(provider);
	}
}

namespace ActiproSoftware.Text.Analysis {
	public interface ICodeBlockFinder { }
	public interface IIndentProvider { }
}

namespace ActiproSoftware.Text.Implementation {
	public class SyntaxLanguage : ISyntaxLanguage {
		private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();
		public SyntaxLanguage(string key) { }
		public T GetService<T>() where T : class => services.TryGetValue(typeof(T), out object service) ? (T)service : null;
		public void RegisterService<T>(T service) where T : class => services[typeof(T)] = service;
		public void UnregisterService<T>() where T : class => services.Remove(typeof(T));
	}

	public class TextSnapshot : ITextSnapshot {
		public TextSnapshot(ITextDocument document, string text) { Document = document; Text = text ?? string.Empty; }
		public char this[int offset] => Text[offset];
		public ITextDocument Document { get; }
		public string Text { get; }
		public int Length => Text.Length;
		private List<ITextSnapshotLine> lines;
		public IList<ITextSnapshotLine> Lines {
			get {
				if (lines != null) return lines;
				lines = new List<ITextSnapshotLine>();
				int start = 0;
				foreach (string line in Text.Split('\n')) { lines.Add(new TextSnapshotLine(this, lines.Count, start, line)); start += line.Length + 1; }
				return lines;
			}
		}
		public TextSnapshotRange SnapshotRange => new TextSnapshotRange(this, 0, Length);
		public string GetSubstring(TextRange textRange) => Text.Substring(textRange.StartOffset, textRange.Length);
		public string GetSubstring(int offset, int length) => Text.Substring(offset, length);
		public ITextSnapshotReader GetReader(int offset) => new TextSnapshotReader(this) { Offset = offset };
		public TextPosition OffsetToPosition(int offset) { var line = Lines.Last(l => l.StartOffset <= offset); return new TextPosition(line.Index, offset - line.StartOffset); }
		public int PositionToOffset(TextPosition position) { var line = Lines[Math.Max(0, Math.Min(position.Line, Lines.Count - 1))]; return Math.Min(line.StartOffset + position.Character, line.EndOffset); }
		public TextRange PositionRangeToTextRange(TextPositionRange positionRange) => new TextRange(PositionToOffset(positionRange.StartPosition), PositionToOffset(positionRange.EndPosition));
		public TextPositionRange TextRangeToPositionRange(TextRange textRange) => new TextPositionRange(OffsetToPosition(textRange.StartOffset), OffsetToPosition(textRange.EndOffset));
	}

	internal class TextSnapshotLine : ITextSnapshotLine {
		public TextSnapshotLine(ITextSnapshot snapshot, int index, int startOffset, string text) { Snapshot = snapshot; Index = index; StartOffset = startOffset; Text = text.TrimEnd('\r'); }
		public ITextSnapshot Snapshot { get; }
		public int Index { get; }
		public int StartOffset { get; }
		public int EndOffset => StartOffset + Text.Length;
		public string Text { get; }
		public int FirstNonWhitespaceCharacterOffset => StartOffset + Text.Length - Text.TrimStart().Length;
	}

	internal class TextSnapshotReader : ITextSnapshotReader {
		public TextSnapshotReader(ITextSnapshot snapshot) { Snapshot = snapshot; }
		public ITextSnapshot Snapshot { get; }
		public ITextBufferReader BufferReader => new TextBufferReader(Snapshot.Text) { Offset = Offset };
		public int Offset { get; set; }
		/// <summary>
		/// The token members give null or false in this stub, while the library's reader walks the
		/// lexer's tokens.
		/// </summary>
		public IToken Token => null;
		public string TokenText => null;
		public bool IsAtSnapshotStart => Offset <= 0;
		public bool IsAtSnapshotEnd => Offset >= Snapshot.Length;
		public bool IsAtSnapshotLineStart => Offset == 0 || Snapshot.Text[Offset - 1] == '\n';
		public bool IsAtTokenStart => false;
		public bool GoToNextToken() => false;
		public bool GoToNextToken(Predicate<IToken> predicate) => false;
		public bool GoToPreviousToken() => false;
		public bool GoToPreviousToken(Predicate<IToken> predicate) => false;
		public bool GoToPreviousMatchingTokenById(int startTokenId, int endTokenId) => false;
		public IToken PeekTokenReverse() => null;
		public IToken ReadToken() => null;
		public IToken ReadTokenReverse() => null;
		public char ReadCharacterReverse() => IsAtSnapshotStart ? '\0' : Snapshot.Text[--Offset];
	}

	internal class TextBufferReader : ITextBufferReader {
		private readonly string text;
		private readonly Stack<int> offsets = new Stack<int>();
		public TextBufferReader(string text) { this.text = text; }
		public int Offset { get; set; }
		public int Length => text.Length;
		public bool IsAtEnd => Offset >= text.Length;
		public bool IsAtStart => Offset <= 0;
		public bool IsWhitespaceOnlyBeforeOnLine { get { int start = text.LastIndexOf('\n', Math.Max(0, Offset - 1)) + 1; return string.IsNullOrWhiteSpace(text.Substring(start, Math.Max(0, Offset - start))); } }
		public char Peek() => IsAtEnd ? '\0' : text[Offset];
		public char PeekReverse() => IsAtStart ? '\0' : text[Offset - 1];
		public char Read() => IsAtEnd ? '\0' : text[Offset++];
		public char ReadReverse() => IsAtStart ? '\0' : text[--Offset];
		public void Push() => offsets.Push(Offset);
		public void Pop() => Offset = offsets.Pop();
		public string GetSubstring(int offset, int length) => text.Substring(offset, length);
	}

	internal class TextChange : ITextChange {
		private readonly EditorDocument document;
		private readonly List<(TextRange Range, string Text)> edits = new List<(TextRange, string)>();
		public TextChange(EditorDocument document) { this.document = document; }
		public void DeleteText(TextRange textRange) => edits.Add((textRange, string.Empty));
		public void ReplaceText(TextRange textRange, string text) => edits.Add((textRange, text));
		public bool Apply() {
			string text = document.CurrentSnapshot.Text;
			foreach (var edit in edits.OrderByDescending(e => e.Range.StartOffset)) text = text.Remove(edit.Range.StartOffset, edit.Range.Length).Insert(edit.Range.StartOffset, edit.Text);
			document.SetText(text);
			if (edits.Count > 0) document.IsModified = true;
			return edits.Count > 0;
		}
	}

	public class EditorDocument : ICodeDocument {
		public EditorDocument() { CurrentSnapshot = new TextSnapshot(this, string.Empty); }
		public ISyntaxLanguage Language { get; set; }
		public IParseData ParseData { get; set; }
		public Guid UniqueId { get; } = Guid.NewGuid();
		public PropertyDictionary Properties { get; } = new PropertyDictionary();
		public string FileName { get; set; }
		private bool isModified;
		public bool IsModified { get => isModified; set { if (isModified == value) return; isModified = value; IsModifiedChanged?.Invoke(this, EventArgs.Empty); } }
		public ITextSnapshot CurrentSnapshot { get; private set; }
		// Raised after each change of the current snapshot, and when IsModified changes.
		public event EventHandler TextChanged;
		public event EventHandler IsModifiedChanged;
		public ITextChange CreateTextChange(ITextChangeType type, TextChangeOptions options) => new TextChange(this);
		public virtual void SetText(string text) { CurrentSnapshot = new TextSnapshot(this, text); TextChanged?.Invoke(this, EventArgs.Empty); }
		public void InsertText(ITextChangeType type, int offset, string text) { SetText(CurrentSnapshot.Text.Insert(offset, text)); IsModified = true; }
		public void LoadFile(string path) { SetText(File.ReadAllText(path)); FileName = path; IsModified = false; }
		/// <summary>
		/// The line terminator is ignored and line feeds are always written, while the library's
		/// uses the given terminator.
		/// </summary>
		public void SaveFile(string path, LineTerminator lineTerminator) { File.WriteAllText(path, CurrentSnapshot.Text.Replace("\r\n", "\n")); IsModified = false; }
		/// <summary>
		/// This queues nothing in this stub, while the library's queues a parse of the document.
		/// </summary>
		public void QueueParseRequest() { }
	}
}
