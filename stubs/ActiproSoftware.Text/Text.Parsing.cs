// Stand-in for the ActiproSoftware text/parsing framework (ActiproSoftware.Text.Parsing): only the members this project's callers use; parses nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace ActiproSoftware.Text.Parsing {
	public enum ParseErrorLevel { Error }

	public interface IAstNode {
		int Id { get; }
		IAstNode Parent { get; set; }
		IList<IAstNode> Children { get; }
		bool HasChildren { get; }
		int? StartOffset { get; set; }
		int? EndOffset { get; set; }
		int Length { get; }
		string Value { get; set; }
		IAstNode FindDescendantNode(int offset);
	}

	public interface IParseError {
		ParseErrorLevel Level { get; }
		string Description { get; }
		TextPositionRange PositionRange { get; }
	}

	public interface IParseData { }
	public interface IParseErrorProvider { IEnumerable<IParseError> Errors { get; } ITextSnapshot Snapshot { get; } }
	public interface IParseRequest { string SourceKey { get; } }
	public interface IParseTarget { Guid UniqueId { get; } void NotifyParseComplete(IParseRequest request, IParseData result); }
	public interface IParser { IParseData Parse(IParseRequest request); }

	public class ParseDataPropertyChangedEventArgs : EventArgs {
		public ParseDataPropertyChangedEventArgs(IParseData oldValue, IParseData newValue) { OldValue = oldValue; NewValue = newValue; }
		public IParseData OldValue { get; }
		public IParseData NewValue { get; }
	}
}

namespace ActiproSoftware.Text.Parsing.Implementation {
	public class ParseRequest : IParseRequest {
		public ParseRequest(string sourceKey, ITextBufferReader textBufferReader, IParser parser, IParseTarget parseTarget) { SourceKey = sourceKey; TextBufferReader = textBufferReader; Parser = parser; ParseTarget = parseTarget; }
		public string SourceKey { get; }
		public ITextBufferReader TextBufferReader { get; }
		public IParser Parser { get; }
		public IParseTarget ParseTarget { get; }
		public ITextSnapshot Snapshot { get; set; }
	}

	public class ParseError : IParseError {
		public ParseError(ParseErrorLevel level, string description, TextPositionRange positionRange) { Level = level; Description = description; PositionRange = positionRange; }
		public ParseErrorLevel Level { get; }
		public string Description { get; }
		public TextPositionRange PositionRange { get; }
	}

	public abstract class AstNodeBase : IAstNode {
		public abstract int Id { get; }
		public IAstNode Parent { get; set; }
		public IAstNode Root { get { IAstNode node = this; while (node.Parent != null) node = node.Parent; return node; } }
		public virtual IList<IAstNode> Children { get { var children = new List<IAstNode>(); var e = GetChildrenEnumerator(); while (e.MoveNext()) children.Add(e.Current); return children; } }
		public bool HasChildren => Children.Any();
		public int? StartOffset { get; set; }
		public int? EndOffset { get; set; }
		public int Length => (EndOffset ?? 0) - (StartOffset ?? 0);
		public virtual string Value { get; set; }
		public bool Contains(TextSnapshotOffset snapshotOffset) => snapshotOffset.Offset >= StartOffset && snapshotOffset.Offset < EndOffset;
		public IAstNode FindDescendantNode(int offset) => Children.Where(c => c.StartOffset <= offset && offset < c.EndOffset).Select(c => c.FindDescendantNode(offset) ?? c).FirstOrDefault();
		protected virtual IEnumerator<IAstNode> GetChildrenEnumerator() { yield break; }
	}

	public class DefaultAstNode : AstNodeBase {
		public override int Id => -1;
		public override IList<IAstNode> Children { get; } = new List<IAstNode>();
		protected override IEnumerator<IAstNode> GetChildrenEnumerator() => Children.GetEnumerator();
	}
}
