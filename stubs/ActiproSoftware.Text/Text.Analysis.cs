// Stand-in for the ActiproSoftware text/parsing framework (ActiproSoftware.Text.Analysis): only the members this project's callers use; analyses nothing.
using System;
using ActiproSoftware.Text.Lexing;

namespace ActiproSoftware.Text.Analysis {
	public interface ILineCommenter { }
	public interface IStructureMatcher { }
	public interface IAutoCorrector { }
}

namespace ActiproSoftware.Text.Analysis.Implementation {
	public class LineBasedLineCommenter : ILineCommenter { public string StartDelimiter { get; set; } }

	/// <summary>
	/// This matches no braces, unlike the library's matcher.
	/// </summary>
	public class StructureMatcher : IStructureMatcher {
		public bool CanMatchSquareBraces { get; set; }
		public int CloseCurlyBraceTokenId { get; set; }
		public int CloseParenthesisTokenId { get; set; }
		public int OpenCurlyBraceTokenId { get; set; }
		public int OpenParenthesisTokenId { get; set; }
	}

	public class AutoCaseCorrector : IAutoCorrector {
		protected virtual string GetCaseCorrectText(ITextSnapshot snapshot, IToken token) => null;
	}
}
