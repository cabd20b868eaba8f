namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Implementation {
    using ActiproSoftware.Text;
    using ActiproSoftware.Windows.Controls.SyntaxEditor;
    using ActiproSoftware.Windows.Controls.SyntaxEditor.Outlining;
    using ActiproSoftware.Windows.Controls.SyntaxEditor.Outlining.Implementation;
    using System;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Represents a documentation comment outlining node.
    /// </summary>
    internal class DocumentationCommentOutliningNodeDefinition : OutliningNodeDefinition {

        /// <summary>
        /// Initializes a new instance of the <see cref="DocumentationCommentOutliningNodeDefinition"/> class.
        /// </summary>
        public DocumentationCommentOutliningNodeDefinition() : base("DocumentationComment") {
            // Marking the node as implementation lets it be collapsed together with other
            // implementation details.
            this.IsImplementation = true;
        }

        /// <summary>
        /// Gets or creates the content to display when collapsed.
        /// </summary>
        /// <param name="node">The <see cref="IOutliningNode"/> being asked for the collapsed content.</param>
        /// <returns>An <see cref="object"/> to display.</returns>
        public override object GetCollapsedContent(IOutliningNode node) {
            if (node != null) {
                // Attempt to extract the summary from the documentation comment
                var range = node.SnapshotRange;
                // The first line's end may lie past the node's end, so it is capped with the range
                // end when used.
                int endOfFirstLineOffset = range.StartLine.EndOffset;
                string summary;
                if (TryExtractSummary(range.Snapshot.GetSubstring(new TextRange(range.StartOffset, range.EndOffset)), out summary)) {
                    return summary;
                }
                else {
                    // Otherwise, use the first line
                    string firstLineText = range.Snapshot.GetSubstring(new TextRange(range.StartOffset, Math.Min(range.EndOffset, endOfFirstLineOffset)));
                    if (firstLineText != null) firstLineText = firstLineText.Trim();
                    if (!string.IsNullOrEmpty(firstLineText)) {
                        // The ellipsis shows that more lines are hidden behind the first.
                        if (node.SnapshotRange.StartPosition.Line < node.SnapshotRange.EndPosition.Line) {
                            return (firstLineText + " ...");
                        }
                        else {
                            return firstLineText;
                        }
                    }
                }
            }
            return base.GetCollapsedContent(node);
        }

        private static bool TryExtractSummary(string text, out string summary) {
            summary = null;

            // Strip off the summary tags
            Regex regex = new Regex(@".*?<summary>\s*(.*?)\s*</summary>", RegexOptions.Singleline);
            Match match = regex.Match(text);
            if (!match.Success) return false;
            summary = match.Groups[1].Value;

            // Only use first value
            string[] lines = summary.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            if (lines.Length > 0) summary = lines[0];

            // Strip off a leading doc comment delimiter
            if (summary.StartsWith("'''")) {
                summary = summary.Substring(3).Trim();
            }

            return !string.IsNullOrEmpty(summary);
        }
    }
}
