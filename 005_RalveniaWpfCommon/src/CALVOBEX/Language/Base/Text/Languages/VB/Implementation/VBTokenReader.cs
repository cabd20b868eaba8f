using System.Collections.Generic;
using System.Text;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Lexing;
using ActiproSoftware.Text.Parsing.LLParser.Implementation;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation;
using PGI = Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.VB.Implementation;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.VB.Implementation {

	/// <summary>
	/// Represents a token reader for the Visual Basic language.
	/// </summary>
	public class VBTokenReader : MergableTokenReader {

		// Constants
		private const int EndOfDocumentId = -1;

		// Fields
		private TextRange? currentDocumentationCommentTextRange;
		private StringBuilder currentDocumentationCommentText = new StringBuilder();
		private Stack<DocumentationComment> documentationCommentStack;
		private bool isCheckingImplicitLineContinuation;
		private IList<PreprocessorDirective> preprocessorDirectives;

		/// <summary>
		/// Initializes a new instance of the <see cref="VBTokenReader"/> class.
		/// </summary>
		/// <param name="reader">The text buffer reader to use as the token stream's source.</param>
		/// <param name="rootLexer">The root lexer associated with this token reader.</param>
		public VBTokenReader(ActiproSoftware.Text.ITextBufferReader reader, ActiproSoftware.Text.Lexing.IMergableLexer rootLexer)
			: base(reader, rootLexer) {
		}

		/// <summary>
		/// Consumes the whitespace and line terminator that follow the current token.
		/// </summary>
		private void ConsumeImplicitLineContinuationAfter() {
			// int.MinValue marks "no line terminator found"; token offsets are never negative, so
			// it cannot collide with a real offset.
			int continuationOffset = int.MinValue;
			// Push/Pop let the lookahead scan without moving the real position. The finally
			// restores it even on the early returns.
			Push();
			try {
				while (!IsAtEnd) {
					Advance();
					IToken lookAheadToken = LookAheadToken;
					if (lookAheadToken == null)
						return;
					// Only whitespace may sit between the current token and the terminator. Any
					// other token, such as a comment or code, means there is no continuation to
					// consume.
					if (lookAheadToken.Id == PGI.VBTokenId.LineTerminator) {
						continuationOffset = lookAheadToken.StartOffset;
						break;
					}
					else if (lookAheadToken.Id != PGI.VBTokenId.Whitespace)
						return;
				}
			}
			finally {
				Pop();
			}
			// The lookahead found nothing to consume, so the position stays unchanged.
			if (continuationOffset == int.MinValue)
				return;
			// Moves the real position forward over the tokens that come before the terminator
			// found by the lookahead.
			while ((LookAheadToken != null) && (LookAheadToken.StartOffset < continuationOffset))
				Advance();
		}

		/// <summary>
		/// Consumes tokens through the next line terminator.
		/// </summary>
		private void ConsumeThroughLineTerminator() {
			// An explicit continuation makes the next terminator part of the same logical line, so
			// scanning carries on to the following terminator. For example, "#If a _" followed by
			// "b" consumes both lines.
			bool continuationFound = false;
			while (true) {
				IToken token = base.GetNextToken();
				if (token == null)
					break;

				switch (token.Id) {
					case PGI.VBTokenId.LineContinuation:
						continuationFound = true;
						break;
					case PGI.VBTokenId.LineTerminator:
						if (!continuationFound)
							return;
						continuationFound = false;
						break;
				}
				// End of document stops the scan even if a continuation is still pending.
				if (token.Id == EndOfDocumentId)
					break;
			}
		}

		/// <summary>
		/// Returns whether the next token is an implicit line continuation.
		/// </summary>
		private bool IsImplicitLineContinuationBefore() {
			Push();
			try {
				// GetNextToken skips its implicit-continuation check while this flag is set. This
				// keeps the lookahead below from re-entering this method on every terminator it
				// reads.
				isCheckingImplicitLineContinuation = true;
				while (!IsAtEnd) {
					Advance();
					IToken lookAheadToken = LookAheadToken;
					if (lookAheadToken == null)
						break;
					// A line break followed only by whitespace and then ")" or "}" is treated as
					// continued, so the closing bracket joins the previous line.
					switch (lookAheadToken.Id) {
						case PGI.VBTokenId.Whitespace:
							continue;
						case PGI.VBTokenId.LineTerminator:
							return false;
						case PGI.VBTokenId.CloseParenthesis:
						case PGI.VBTokenId.CloseCurlyBrace:
							return true;
						default:
							return false;
					}
				}
			}
			finally {
				isCheckingImplicitLineContinuation = false;
				Pop();
			}
			// Reaching the end of input counts as no continuation.
			return false;
		}

		/// <summary>
		/// Pops the top-most <see cref="DocumentationComment"/> object from the token reader's internal stack.
		/// </summary>
		/// <returns>
		/// The top-most <see cref="DocumentationComment"/> object from the token reader's internal stack.
		/// </returns>
		internal DocumentationComment PopDocumentationComment() {
			// A stack that is empty or was never created yields null instead of throwing.
			if ((documentationCommentStack != null) && (documentationCommentStack.Count > 0))
				return documentationCommentStack.Pop();
			return null;
		}

		/// <summary>
		/// Gets the preprocessor directives encountered by the token reader.
		/// </summary>
		/// <value>
		/// The preprocessor-directives encountered by the token reader.
		/// </value>
		internal IList<PreprocessorDirective> PreprocessorDirectives {
			get {
				if (preprocessorDirectives == null)
					preprocessorDirectives = new List<PreprocessorDirective>();
				return preprocessorDirectives;
			}
		}

		/// <summary>
		/// Pushes the current <see cref="DocumentationComment"/> object onto the token reader's internal stack.
		/// </summary>
		internal void PushDocumentationComment() {
			if (documentationCommentStack == null)
				documentationCommentStack = new Stack<DocumentationComment>();
			// This may push null when no comment is being collected. PopDocumentationComment then
			// returns that null.
			documentationCommentStack.Push(ReapDocumentationComment());
		}

		/// <summary>
		/// Reaps the current <see cref="DocumentationComment"/> object from the token reader.
		/// </summary>
		/// <returns>
		/// The current <see cref="DocumentationComment"/> object from the token reader if one is active; otherwise, <see langword="null"/>.
		/// </returns>
		internal DocumentationComment ReapDocumentationComment() {
			// A null range means no documentation comment is being collected.
			if (currentDocumentationCommentTextRange != null) {
				string text = currentDocumentationCommentText.ToString();
				DocumentationComment result = new DocumentationComment();
				result.Text = text;
				result.StartOffset = currentDocumentationCommentTextRange.Value.StartOffset;
				result.EndOffset = currentDocumentationCommentTextRange.Value.EndOffset;
				// The text and the range are cleared together, so each comment is returned once
				// and the next one starts empty.
				currentDocumentationCommentText.Remove(0, currentDocumentationCommentText.Length);
				currentDocumentationCommentTextRange = null;
				return result;
			}
			return null;
		}

		/// <summary>
		/// Returns the next token from the underlying lexer.
		/// </summary>
		/// <returns>The next available token; otherwise, <see langword="null"/> if there are no more tokens.</returns>
		protected override IToken GetNextToken() {
			// Trivia and directive lines are swallowed in this loop. Only a significant token, or
			// the token current at end of input, is returned.
			IToken token = base.GetNextToken();
			while (!IsAtEnd) {
				int tokenId = token.Id;

				switch (tokenId) {
					case PGI.VBTokenId.Whitespace:
					case PGI.VBTokenId.CommentStartDelimiter:
					case PGI.VBTokenId.CommentText:
					case PGI.VBTokenId.XmlDocumentationCommentStartDelimiter:
					case PGI.VBTokenId.XmlDocumentationCommentEndDelimiter:
						// Ignore the token
						token = base.GetNextToken();
						break;
					case PGI.VBTokenId.LineContinuation:
						// Consume until the end of the line
						ConsumeThroughLineTerminator();
						token = base.GetNextToken();
						break;
					case PGI.VBTokenId.XmlDocumentationCommentContent:
						// StackLevel is nonzero inside a Push/Pop lookahead. Collecting there
						// would append the same comment text a second time when the line is read
						// for real.
						if ((StackLevel == 0) && (token != null)) {
							// The range start is fixed by the first content token. Each later
							// token on the line only extends the end offset.
							if (!currentDocumentationCommentTextRange.HasValue)
								currentDocumentationCommentTextRange = token.TextRange;
							currentDocumentationCommentText.Append(GetTokenText(token));
							token = base.GetNextToken();
							while ((token != null) && (token.Id != PGI.VBTokenId.LineTerminator) && (token.Id != EndOfDocumentId)) {
								currentDocumentationCommentTextRange = new TextRange(currentDocumentationCommentTextRange.Value.StartOffset, token.EndOffset);
								currentDocumentationCommentText.Append(GetTokenText(token));
								token = base.GetNextToken();
							}
							// Each documentation line ends with CRLF, so multi-line comments keep
							// their line breaks. The terminator that stopped the loop becomes the
							// current token for the next iteration.
							currentDocumentationCommentText.Append("\r\n");
						}
						else
							token = base.GetNextToken();
						break;
					case PGI.VBTokenId.ConstDirective:
					case PGI.VBTokenId.IfDirective:
					case PGI.VBTokenId.ElseIfDirective:
					case PGI.VBTokenId.ElseDirective:
					case PGI.VBTokenId.EndIfDirective:
					case PGI.VBTokenId.ExternalSourceDirective:
					case PGI.VBTokenId.EndExternalSourceDirective:
					case PGI.VBTokenId.ExternalChecksumDirective:
					case PGI.VBTokenId.ReferenceDirective:
					case PGI.VBTokenId.DisableWarningDirective:
					case PGI.VBTokenId.EnableWarningDirective:
						// Consume until the end of the line
						ConsumeThroughLineTerminator();
						token = base.GetNextToken();
						break;
					case PGI.VBTokenId.RegionDirective:
						// Store the region directive
						if (StackLevel == 0)
							PreprocessorDirectives.Add(new RegionPreprocessorDirective() { StartOffset = token.StartOffset });

						// Consume until the end of the line
						ConsumeThroughLineTerminator();
						token = base.GetNextToken();
						break;
					case PGI.VBTokenId.EndRegionDirective:
						// Set the end of the prior unfinished region directive
						if (StackLevel == 0) {
							// Disregard any active documentation comment
							this.ReapDocumentationComment();

							// Look backwards for the first un-terminated directive
							for (int i = PreprocessorDirectives.Count - 1; i >= 0; i--) {
								if (PreprocessorDirectives[i].Id == PGI.VBPreprocessorDirectiveId.Region) {
									if (PreprocessorDirectives[i].EndOffset == null) {
										PreprocessorDirectives[i].EndOffset = token.EndOffset;
										break;
									}
								}
							}
						}

						// Consume until the end of the line
						ConsumeThroughLineTerminator();
						token = base.GetNextToken();
						break;
					default:
						// Consume line terminators that implicitly continue the current line
						switch (tokenId) {
							case PGI.VBTokenId.OpenParenthesis:
							case PGI.VBTokenId.OpenCurlyBrace:
							case PGI.VBTokenId.Dot:
							case PGI.VBTokenId.Comma:
							case PGI.VBTokenId.Ampersand:
							case PGI.VBTokenId.XmlEmbeddedExpressionStartDelimiter:
								ConsumeImplicitLineContinuationAfter();
								break;
							case PGI.VBTokenId.LineTerminator:
								// A skipped terminator loops back so that the next token is
								// classified the same way.
								if ((!isCheckingImplicitLineContinuation) && (IsImplicitLineContinuationBefore())) {
									// Ignore the token
									token = base.GetNextToken();
									continue;
								}
								break;
						}

						return token;
				}
			}

			return token;
		}

	}

}
