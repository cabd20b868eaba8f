// Stand-in for the ActiproSoftware text/parsing framework (ActiproSoftware.Text.Parsing.LLParser): only the members this project's callers use; parses nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using ActiproSoftware.Text.Lexing;
using ActiproSoftware.Text.Parsing.Implementation;

namespace ActiproSoftware.Text.Parsing.LLParser {

	public interface IAstNodeMatch { string Label { get; } IAstNode Node { get; } }
	public interface IAstNodeMatchCollection : IReadOnlyList<IAstNodeMatch> { int StartOffset { get; } int EndOffset { get; } }
	public interface IAstNodeBuilder { IAstNodeMatchCollection Matches { get; } }
	public interface ITreeConstructionNode { IAstNode CreateNode(IAstNodeMatchCollection matches); }
	public interface IParserErrorResult { }
	public static class ParserErrorResults {
		public static readonly IParserErrorResult Continue = new Result();
		private class Result : IParserErrorResult { }
	}

	public interface ITokenReader {
		IToken Token { get; }
		IToken LookAheadToken { get; }
		bool IsAtEnd { get; }
		bool Advance();
		IToken GetLookAheadToken(int count);
		string GetTokenText(IToken token);
		TextPosition OffsetToPosition(int offset);
	}

	public interface ILLParser : IParser { Grammar Grammar { get; } }

	public interface IParserState {
		IAstNodeBuilder AstNodeBuilder { get; }
		ILLParser Parser { get; }
		ITokenReader TokenReader { get; }
		void ReportError(IParseError error);
		void ReportError(ParseErrorLevel level, string description);
		void ReportError(ParseErrorLevel level, string description, IToken token);
	}

	public interface ILLParseData : IParseData, IParseErrorProvider {
		IAstNode Ast { get; }
	}

	public class NonTerminal {
		public NonTerminal(string key) { }
		/// <summary>
		/// Always false here; the library checks whether the look-ahead can start this
		/// non-terminal.
		/// </summary>
		public bool CanMatch(IParserState state) => false;
	}

	public class Grammar {
		public Grammar(string key) { }
		public IDictionary<string, NonTerminal> NonTerminals { get; } = new Dictionary<string, NonTerminal>();
		protected static TreeConstructionNodeBuilder<T> Ast<T>() where T : IAstNode, new() => new TreeConstructionNodeBuilder<T>();
	}

	public class TreeConstructionNodeBuilder<T> : ITreeConstructionNode where T : IAstNode, new() {
		public TreeConstructionNodeBuilder<T> SetProperty<TValue>(Expression<Func<T, TValue>> property, TValue value) => this;
		public TreeConstructionNodeBuilder<T> SetProperty<TValue>(Expression<Func<T, TValue>> property, ITreeConstructionNode value) => this;
		public IAstNode CreateNode(IAstNodeMatchCollection matches) => new T();
	}
}

namespace ActiproSoftware.Text.Parsing.LLParser.Implementation {
	public abstract class TreeConstructionNodeBase : ITreeConstructionNode {
		public abstract IAstNode CreateNode(IAstNodeMatchCollection matches);
	}

	public abstract class ParentTreeConstructionNodeBase : TreeConstructionNodeBase {
		protected ParentTreeConstructionNodeBase(IEnumerable<ITreeConstructionNode> childNodes) { Children = childNodes?.ToList() ?? new List<ITreeConstructionNode>(); }
		public IList<ITreeConstructionNode> Children { get; }
	}

	public class LLParseData : ILLParseData {
		public IAstNode Ast { get; set; }
		public ITextSnapshot Snapshot { get; set; }
		public IEnumerable<IParseError> Errors { get; set; } = Array.Empty<IParseError>();
	}

	public abstract class LLParserBase : ILLParser {
		protected LLParserBase(Grammar grammar) { Grammar = grammar; }
		public Grammar Grammar { get; }
		public virtual IParseData Parse(IParseRequest request) => CreateParseData(request, null);
		protected virtual IParseData CreateParseData(IParseRequest request, IParserState state) { var data = new LLParseData(); InitializeParseData(data, state); return data; }
		protected void InitializeParseData(LLParseData parseData, IParserState state) { parseData.Snapshot = null; }
	}

	public class MergableTokenReader : ITokenReader {
		public MergableTokenReader(ITextBufferReader reader, IMergableLexer rootLexer) { BufferReader = reader; RootLexer = rootLexer; }
		protected ITextBufferReader BufferReader { get; }
		protected IMergableLexer RootLexer { get; }
		public IToken Token { get; private set; }
		public IToken LookAheadToken { get; private set; }
		public bool IsAtEnd => LookAheadToken == null;
		public bool Advance() { Token = LookAheadToken; LookAheadToken = GetNextToken(); return Token != null; }
		/// <summary>
		/// Looks one token ahead at most; the library lexes further for larger counts.
		/// </summary>
		public IToken GetLookAheadToken(int count) => count <= 1 ? LookAheadToken : null;
		public string GetTokenText(IToken token) => token == null ? null : BufferReader.GetSubstring(token.StartOffset, token.Length);
		public TextPosition OffsetToPosition(int offset) => new TextPosition(0, offset);
		protected int StackLevel { get; private set; }
		protected void Push() { BufferReader.Push(); StackLevel++; }
		protected void Pop() { BufferReader.Pop(); StackLevel--; }
		/// <summary>
		/// Always null here, so no tokens come out; the library lexes the next token.
		/// </summary>
		protected virtual IToken GetNextToken() => null;
	}
}
