using System.Text.RegularExpressions;
using ActiproSoftware.Text;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Outlining;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Outlining.Implementation;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Implementation
{
  /// <summary>The outlining definition of <c>#Region</c> blocks; a collapsed region shows its title.</summary>
  internal class RegionPreprocessorDirectiveOutliningNodeDefinition : OutliningNodeDefinition
  {
    private static readonly Regex titleRegex = new Regex("^\\s*#\\s*Region\\s+\"(?<title>[^\"]*)\"", RegexOptions.IgnoreCase);

    public RegionPreprocessorDirectiveOutliningNodeDefinition() : base("RegionPreprocessorDirective")
    {
      this.DefaultCollapsedContent = "...";
    }

    /// <summary>Returns the quoted title of the region's first line, or the default content when it has none.</summary>
    public override object GetCollapsedContent(IOutliningNode node)
    {
      if (node != null)
      {
        var range = node.SnapshotRange;
        string firstLine = range.Snapshot.GetSubstring(new TextRange(range.StartOffset, System.Math.Min(range.EndOffset, range.StartLine.EndOffset)));
        Match match = titleRegex.Match(firstLine);
        if (match.Success && (match.Groups["title"].Length > 0))
          return match.Groups["title"].Value;
      }
      return base.GetCollapsedContent(node);
    }
  }
}
