using ActiproSoftware.Text;
using ActiproSoftware.Text.Parsing;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Outlining;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.Gpl.Implementation
{
	/// <summary>
	/// Represents an outliner that provides GPL-based <see cref="IOutliningSource"/> instances.
	/// </summary>
	public class GplOutliner : IOutliner {
		
		/// <summary>
		/// Gets an <see cref="IOutliningSource"/> for the specified <see cref="ITextSnapshot"/>.
		/// </summary>
		/// <param name="snapshot">The <see cref="ITextSnapshot"/> on which to base the <see cref="IOutliningSource"/>.</param>
		/// <returns>An <see cref="IOutliningSource"/> for the specified <see cref="ITextSnapshot"/> or <see langword="null"/> if no outlining source is available.</returns>
		public IOutliningSource GetOutliningSource(ITextSnapshot snapshot) {
		    if (snapshot?.Document is ICodeDocument codeDocument && codeDocument.ParseData is IDotNetParseData parseData)
		    {
		        // Nodes are built against the snapshot that was parsed, which can be older than
		        // the requested one; they are then translated forward so the regions line up with
		        // the current text.
		        var outliningSource = new GplOutliningSource(((IParseErrorProvider)parseData).Snapshot);
		        outliningSource.AddNodesFromParseData(parseData);
		        outliningSource.TranslateTo(snapshot);
		        return outliningSource;
		    }
		    // With no .NET parse data yet, no outlining is offered until the next parse.
		    return null;
		}
		
		/// <summary>
		/// Gets an <see cref="AutomaticOutliningUpdateTrigger"/> describing when outlining should be updated.
		/// </summary>
		/// <value>The <see cref="AutomaticOutliningUpdateTrigger"/>.</value>
		public AutomaticOutliningUpdateTrigger UpdateTrigger {
			// Outlining is rebuilt only when parse data changes, not on every text edit.
			get { return AutomaticOutliningUpdateTrigger.ParseDataChanged; }
		}

	}
}
