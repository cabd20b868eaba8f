using ActiproSoftware.Text;
using ActiproSoftware.Text.Lexing;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.Gpl.Implementation
{
    /// <summary>
    /// Represents the provider for code snippets.
    /// </summary>
    public class GplCodeSnippetProvider : CodeSnippetProvider
    {
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public GplCodeSnippetProvider() : base("Visual Basic") { }

        /// <summary>
        /// Returns the range of text that may be a code snippet shortcut based on the offset specified.
        /// </summary>
        /// <param name="snapshotOffset">The <see cref="TextSnapshotOffset"/> to start scanning for potential shortcut text.</param>
        /// <returns></returns>
        protected override TextSnapshotRange GetPossibleShortcutSnapshotRange(TextSnapshotOffset snapshotOffset)
        {
            // The base class finds the candidate shortcut text; this override only narrows when a
            // snippet list is offered.
            TextSnapshotRange baseSnapshotRange = base.GetPossibleShortcutSnapshotRange(snapshotOffset);
            // Empty or whitespace-only ranges go back unchanged, and the token check below is
            // skipped for them.
            if (!baseSnapshotRange.IsZeroLength
                && !string.IsNullOrEmpty(baseSnapshotRange.Text.Trim()))
            {
                // Get the token at the final character boundary
                ITextSnapshotReader snapshotReader = baseSnapshotRange.Snapshot.GetReader(baseSnapshotRange.EndOffset - 1);
                // Reads the token under the last character of the range, because EndOffset itself
                // is just past the range.
                if (snapshotReader != null)
                {
                    IToken token = snapshotReader.Token;
                    if (token != null
                        && (
                            (token.Id >= 11_017 && token.Id <= 11_025)  // VB.net whitespace
                            || (token.Id >= 11_027 && token.Id <= 11_031) // VB.net Comment Start/Content
                            )
                        )
                    {
                        // We're on whitespace or a comment, which means we shouldn't trigger a snippet list
                        return TextSnapshotRange.Deleted;
                    }
                }
            }

            // Ranges that end on any other token type go back unchanged from the base class.
            return baseSnapshotRange;
        }
    }
}
