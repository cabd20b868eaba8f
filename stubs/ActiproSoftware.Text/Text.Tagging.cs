// Stand-in for the ActiproSoftware text/parsing framework (ActiproSoftware.Text.Tagging): only the members this project's callers use; tags nothing.
using System;
using System.Collections.Generic;
using ActiproSoftware.Text.Lexing;

namespace ActiproSoftware.Text.Tagging {
	public interface ITag { }
	public interface ITokenTag : ITag { }
	public interface ITagger<T> where T : ITag { }
	public interface ICodeDocumentTaggerProvider { ITagger<T> GetTagger<T>(ICodeDocument document) where T : ITag; }
}

namespace ActiproSoftware.Text.Tagging.Implementation {
	public class TokenTagger : ITagger<ITokenTag> {
		public TokenTagger(ICodeDocument document) { }
		public virtual IClassificationType ClassifyToken(IToken token) => null;
	}

	public abstract class TaggerProviderBase<T> { }

	public class CodeDocumentTaggerProvider<T> : ICodeDocumentTaggerProvider {
		public CodeDocumentTaggerProvider(Type taggerType) { }
		/// <summary>
		/// Null here; the library creates a tagger of that type.
		/// </summary>
		public ITagger<TTag> GetTagger<TTag>(ICodeDocument document) where TTag : ITag => null;
	}

	public class ParseErrorTagger { }
	public class BreakpointIndicatorTag : ITag { public bool IsEnabled { get; set; } }
}
