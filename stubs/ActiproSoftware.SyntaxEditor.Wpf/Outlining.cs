// Stand-in for the ActiproSoftware SyntaxEditor for WPF library (outlining): only the members this project's callers use; outlines nothing.
using System;
using ActiproSoftware.Text;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Outlining {
	public enum AutomaticOutliningUpdateTrigger { ParseDataChanged }
	public interface IOutliningNodeDefinition { }
	public interface IOutliningNode { TextSnapshotRange SnapshotRange { get; } }
	public interface IOutliningSource { }
	public interface IOutliner { IOutliningSource GetOutliningSource(ITextSnapshot snapshot); AutomaticOutliningUpdateTrigger UpdateTrigger { get; } }

	public static class SyntaxLanguageOutliningExtensions {
		public static void RegisterOutliner(this ISyntaxLanguage language, IOutliner outliner) => language.RegisterService(outliner);
	}
}

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Outlining.Implementation {
	public class OutliningNodeDefinition : IOutliningNodeDefinition {
		public OutliningNodeDefinition(string key) { }
		public bool IsImplementation { get; set; }
		public object DefaultCollapsedContent { get; set; }
		public virtual object GetCollapsedContent(IOutliningNode node) => DefaultCollapsedContent;
	}

	public abstract class RangeOutliningSourceBase : IOutliningSource {
		protected RangeOutliningSourceBase(ITextSnapshot snapshot) { }
		public void TranslateTo(ITextSnapshot snapshot) { }
		/// <summary>
		/// Both add nothing in this stub, while the library's record outlining nodes.
		/// </summary>
		protected void AddNode(TextRange textRange, IOutliningNodeDefinition definition) { }
		protected void AddOpenNode(int startOffset, IOutliningNodeDefinition definition) { }
	}
}
