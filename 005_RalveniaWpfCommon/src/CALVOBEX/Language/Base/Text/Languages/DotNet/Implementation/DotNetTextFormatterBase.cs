using System;
using System.Linq;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Parsing;
using ActiproSoftware.Text.Parsing.LLParser;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Implementation
{
  /// <summary>Provides the base of the text formatters of the .NET languages, with the whitespace helpers they share.</summary>
  public abstract class DotNetTextFormatterBase : ITextFormatter
  {
    /// <summary>The number of columns that one indent level and one tab take.</summary>
    protected const int TabSize = 4;

    /// <summary>Formats the selected ranges, or the whole document in <see cref="TextFormatMode.Document"/> mode.</summary>
    public abstract void Format(ITextSnapshot snapshot, ITextPositionRangeCollection selectionPositionRanges, TextFormatMode mode = TextFormatMode.Selection);

    /// <summary>Returns the deepest AST node of the document's parse data that contains the reader's offset; <c>null</c> if there is none.</summary>
    protected static IAstNode GetContainingAstNode(ITextSnapshotReader reader)
    {
      IAstNode ast = ((reader?.Snapshot?.Document as ICodeDocument)?.ParseData as ILLParseData)?.Ast;
      if (ast == null) return null;
      IAstNode node = ast.FindDescendantNode(reader.Offset);
      if (node != null) return node;
      return ((ast.StartOffset ?? 0) <= reader.Offset) && (reader.Offset < (ast.EndOffset ?? int.MaxValue)) ? ast : null;
    }

    /// <summary>Replaces the whitespace in the range with the indentation of the specified level.</summary>
    protected static void NormalizeLeadingWhitespace(ITextChange change, bool useTabs, TextRange textRange, int indentLevel)
    {
      int level = Math.Max(0, indentLevel);
      ReplaceIfDifferent(change, textRange, useTabs ? new string('\t', level) : new string(' ', level * TabSize));
    }

    /// <summary>
    /// Replaces the text of the range. The stand-in text change cannot read the text it replaces, so
    /// the replacement is always recorded; replacing text with the same text leaves the document unchanged.
    /// </summary>
    protected static void ReplaceIfDifferent(ITextChange change, TextRange textRange, string text)
    {
      if ((textRange.Length == 0) && string.IsNullOrEmpty(text)) return;
      change.ReplaceText(textRange, text ?? string.Empty);
    }

    /// <summary>
    /// Makes the document end with exactly one line terminator: trailing whitespace from
    /// <paramref name="trailingWhitespaceOffset"/> on is replaced, or a terminator is appended.
    /// </summary>
    protected static void EnsureDocumentEndsWithEmptyLine(FormatData data, int? trailingWhitespaceOffset)
    {
      ITextSnapshot snapshot = data?.Reader?.Snapshot;
      if ((snapshot == null) || (snapshot.Length == 0)) return;
      string text = snapshot.Text;
      int start = trailingWhitespaceOffset ?? text.Length;
      if ((start < 0) || (start > text.Length) || !string.IsNullOrWhiteSpace(text.Substring(start))) start = text.Length;
      while ((start > 0) && (text[start - 1] == ' ' || text[start - 1] == '\t')) start--;
      string tail = text.Substring(start);
      if ((tail == "\n") || ((tail.Length == 0) && text.EndsWith("\n", StringComparison.Ordinal))) return;
      data.Change.ReplaceText(new TextRange(start, text.Length), tail.Contains('\n') ? "\n" : (text.EndsWith("\n", StringComparison.Ordinal) ? string.Empty : "\n"));
    }

    /// <summary>The state of one formatting pass over a range: the change that collects the edits, the reader and the indent level.</summary>
    public class FormatData
    {
      /// <summary>Starts a pass at the start of the range; the indent level is read from the leading whitespace of that line.</summary>
      public FormatData(ITextChange textChange, TextSnapshotRange snapshotRange)
      {
        this.Change = textChange ?? throw new ArgumentNullException(nameof(textChange));
        ITextSnapshot snapshot = snapshotRange.Snapshot ?? throw new ArgumentNullException(nameof(snapshotRange));
        this.Reader = snapshot.GetReader(snapshotRange.StartOffset);
        ITextSnapshotLine line = snapshot.Lines.FirstOrDefault(l => (l.StartOffset <= snapshotRange.StartOffset) && (snapshotRange.StartOffset <= l.EndOffset));
        if (line != null)
        {
          int columns = 0;
          foreach (char ch in line.Text.TakeWhile(c => (c == ' ') || (c == '\t')))
            columns += (ch == '\t') ? TabSize - (columns % TabSize) : 1;
          this.IndentLevel = columns / TabSize;
        }
      }

      public ITextChange Change { get; }
      public int IndentLevel { get; set; }
      public ITextSnapshotReader Reader { get; }
    }
  }
}
