// Stand-in for the ActiproSoftware text/parsing framework (ActiproSoftware.Text.Lexing): only the members this project's callers use; lexes nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace ActiproSoftware.Text.Lexing {
	public enum MatchType { NoMatch, LooseMatch, ExactMatch }
	[Flags] public enum MergableLexerFlags { WordCasing = 1 }

	public interface IToken {
		int Id { get; }
		int LexicalStateId { get; }
		int StartOffset { get; }
		int EndOffset { get; }
		int Length { get; }
		TextRange TextRange { get; }
		TextPosition EndPosition { get; }
	}

	public interface IMergableToken : IToken { bool HasFlag(MergableLexerFlags flag); }
	public interface ITokenIdProvider { int MinId { get; } int MaxId { get; } string GetDescription(int id); }
	public interface ILexicalStateIdProvider : ITokenIdProvider { }
	public interface ILexicalScope { }
	public interface ILexicalStateTransition { }
	public interface ILexicalState { int Id { get; } }
	public interface ILexicalStateCollection : IList<ILexicalState> { }
	public interface ILexer { }
	public interface IMergableLexer : ILexer { }
	public interface ITokenData { }

	public class MergableLexerResult {
		public static readonly MergableLexerResult NoMatch = new MergableLexerResult(MatchType.NoMatch, null);
		public MergableLexerResult(MatchType matchType, ITokenData tokenData) { }
	}
}

namespace ActiproSoftware.Text.Lexing.Implementation {
	public delegate MergableLexerResult ProgrammaticLexicalScopeMatch(ITextBufferReader reader, ILexicalScope lexicalScope);

	public class LexicalScopeTokenData : ITokenData { public LexicalScopeTokenData(ILexicalScope lexicalScope, int id) { } }
	public class LexicalStateTokenData : ITokenData { public LexicalStateTokenData(ILexicalState lexicalState, int id) { } }
	public class ProgrammaticLexicalScope : ILexicalScope { public ProgrammaticLexicalScope(ProgrammaticLexicalScopeMatch startMatch, ProgrammaticLexicalScopeMatch endMatch) { } }

	public class ProgrammaticLexicalState : ILexicalState {
		public ProgrammaticLexicalState(int id, string key) { Id = id; }
		public int Id { get; }
		public IList<ILexicalScope> LexicalScopes { get; } = new List<ILexicalScope>();
		public IList<ILexicalState> ChildLexicalStates { get; } = new List<ILexicalState>();
	}

	public class LexicalStateCollection : List<ILexicalState>, ILexicalStateCollection {
		public LexicalStateCollection(IMergableLexer lexer) { }
		/// <summary>
		/// Always empty here; the library collects the transitions of every state in the
		/// collection.
		/// </summary>
		public IEnumerable<ILexicalStateTransition> GetAllLexicalStateTransitions() => Enumerable.Empty<ILexicalStateTransition>();
	}

	public abstract class MergableLexerBase : IMergableLexer {
		protected string KeyCore { get; set; }
		protected ILexicalState DefaultLexicalStateCore { get; set; }
		protected ILexicalStateIdProvider LexicalStateIdProviderCore { get; set; }
		protected ITokenIdProvider TokenIdProviderCore { get; set; }
		public abstract IEnumerable<ILexicalStateTransition> GetAllLexicalStateTransitions();
		public abstract MergableLexerResult GetNextToken(ITextBufferReader reader, ILexicalState lexicalState);
	}
}
