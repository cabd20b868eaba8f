/*
 * Reformats Visual Basic–style text held in an editor snapshot by walking its tokens in order,
 * rewriting the indentation at the start of each line and the whitespace between adjacent tokens.
 * Format builds one text change and creates a fresh VBFormatData per range, then sends each token
 * through ProcessToken to a handler for its kind. The handlers share that state object: the
 * current indent level, a stack of open block kinds, where the current whitespace run began and
 * the previous significant token. A block-opening keyword only records a pending indent kind,
 * which is pushed at the next line terminator, so the indent applies from the following line.
 * Closing keywords pop the stack back to their matching kind before their own line is indented.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Implementation;
using ActiproSoftware.Text.Lexing;
using ActiproSoftware.Text.Parsing;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Implementation;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.VB.Implementation;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.Gpl.Implementation {

	public class GplTextFormatter : DotNetTextFormatterBase {
		#region VBFormatData

		/// <summary>
		/// Per-range formatting state; besides the base FormatData it tracks the open-block stack,
		/// the current whitespace run and whether the next token begins a line.
		/// </summary>
		internal class VBFormatData : FormatData {
			#region Constructor

			public VBFormatData(ITextChange textChange, TextSnapshotRange snapshotRange)
				: base(textChange, snapshotRange) {
				// The stack mirrors IndentLevel, with index 0 as the innermost block; levels
				// already open when the range starts have unknown kinds, so they are filled with
				// Unknown entries that any pop will accept.
				this.IndentLevelStack = new List<IndentLevelKind>();
				for (int i = 0; i < this.IndentLevel; i++)
					this.IndentLevelStack.Insert(0, IndentLevelKind.Unknown);

				// A range that starts at offset 0 or at a line start treats its first token as the
				// first on the line, so that token's leading whitespace is normalized too.
				if ( this.Reader != null )
					this.IsFirstNonWhitespaceTokenOnLine = ( this.Reader.Offset == 0 ) || this.Reader.IsAtSnapshotLineStart;
			}

			#endregion

			#region Public Properties

			/// <summary>
			/// Start of the run of whitespace tokens seen since the last non-whitespace token, or
			/// null when there is none; handlers replace or delete from here up to their token.
			/// </summary>
			public int? FirstWhitespaceOffset {
				get;
				set;
			}

			#endregion

			#region IndentLevelStack

			public List<IndentLevelKind> IndentLevelStack {
				get;
				private set;
			}

			#endregion

			#region IsFirstNonWhitespaceTokenOnLine

			public bool IsFirstNonWhitespaceTokenOnLine {
				get;
				set;
			}

			#endregion

			#region LastSignificantTokenId

			/// <summary>
			/// Id of the previous token between whose end and the current token whitespace may be
			/// adjusted; null after a line start or comment, which turns off between-token
			/// adjustment.
			/// </summary>
			public int? LastSignificantTokenId {
				get;
				set;
			}

			#endregion

			#region LineStartOffset

			/// <summary>
			/// End offset of the last line terminator, used as the start of a line's indentation
			/// when no whitespace token was recorded.
			/// </summary>
			public int? LineStartOffset {
				get;
				set;
			}

			#endregion

			#region PendingIndentLevelKind

			/// <summary>
			/// Block kind opened on the current line; it only becomes an indent level when
			/// ProcessLineTerminatorToken calls IndentLevelPush.
			/// </summary>
			public IndentLevelKind? PendingIndentLevelKind {
				get;
				set;
			}

			#endregion
		}

		#endregion

		#region IndentationKind

		/// <summary>
		/// Kinds of block an indent level belongs to; Unknown marks levels inherited from before
		/// the formatted range.
		/// </summary>
		internal enum IndentLevelKind {
			Unknown,
			Class,
			Interface,
			Module,
			Function,
			Sub,
			Property,
			Get,
			Set,
			Operator,
			With,
			If,
			Select,
			Case,
			While,
			Do,
			For,
			Try,
		}

		#endregion

		private bool openingBraceOnNewLine = false;

		#region AdjustWhitespaceBetweenTokens

		/// <summary>
		/// Decides whether the gap between two tokens becomes empty or a single space, then writes
		/// it through ReplaceIfDifferent; each early return leaves the gap as it is. Keyword
		/// firsts: the listed ones lose the gap before the listed second ids and keep it untouched
		/// before 11237 or 11239, e.g. IntFunction followed by 11001 gets the gap removed; other
		/// keywords get one space.
		/// </summary>
		private static void AdjustWhitespaceBetweenTokens(ITextChange change, TextRange textRange, int firstTokenId, int secondTokenId) {
			string replaceWith = string.Empty;

			if ( VBTokenId.IsKeywordClassificationType(firstTokenId) ) {
				switch ( firstTokenId ) {
					case 11054:
					case 11064:
					case 11069:
					case 11071:
					case 11073:
					case 11076:
					case 11077:
					case 11080:
					case 11083:
					case 11090:
					case 11091:
					case 11092:
					case 11105:
					case 11116:
					case VBTokenId.IntFunction:
					case 11133:
					case 11142:
					case 11152:
					case 11155:
					case 11187:
					case 11188:
					case 11192:
					case VBTokenId.IntSub:
					case 11199:
					case 11217:
					case 11218:
					case 11219:
					case 11223:
					case 11224:
					case 11225:
					case 11226:
					case 11228:
					case 11229:

						switch ( secondTokenId ) {
							case 11001:
							case 11003:
							case 11004:
							case 11007:
							case 11008:
							case 11009:
							case 11010:
							case 11011:
							case 11013:
							case 11015:
							case 11016:
							case 11032:
								// Nothing
								break;
							case 11237:
							case 11239:
								return;

							default:
								replaceWith = " ";
								break;
						}
						break;


					default:
						replaceWith = " ";
						break;
				}
			} else if ( VBTokenId.IsPreprocessorKeywordClassificationType(firstTokenId) )
				return;
			else if ( VBTokenId.IsOperatorClassificationType(firstTokenId) ) {
				switch ( firstTokenId ) {
					case 11237:
						return;

					// A gap between 11233 and a number token is left alone; 11233 before any other
					// token gets one space.
					case 11233:
						if ( VBTokenId.IsNumberClassificationType(secondTokenId) )
							return;

						replaceWith = " ";
						break;

					case 11239:
						return;

					default:
						replaceWith = " ";
						break;
				}
			} else {
				// Other first tokens: only the listed ids are handled, and anything else returns
				// leaving the gap unchanged.
				switch ( firstTokenId ) {
					case 11009:
					case 11011:
					case 11014:
						replaceWith = " ";
						break;

					case 11003:
					case 11007:
					case 11010:
					case 11013:
					case 11015:
					case 11016:
					case 11032:
						if ( secondTokenId == 11002 )
							replaceWith = " ";
						break;

					case 11004:
					case 11008:
						switch ( secondTokenId ) {
							case 11001:
							case 11003:
							case 11004:
							case 11007:
							case 11008:
							case 11009:
							case 11010:
							case 11013:
							case 11015:
							case 11016:
							case 11032:
								break;

							default:
								replaceWith = " ";
								break;
						}
						break;

					case 11022:
					case 11023:
					case 11024:
					case 11025:
					case 11026:
					case 11027:
					case 11028:
					case 11029:
					case 11030:
					case 11031:
					case 11033:
						switch ( secondTokenId ) {
							case 11001:
							case 11003:
							case 11004:
							case 11007:
							case 11008:
							case 11009:
							case 11010:
							case 11013:
							case 11015:
							case 11016:
							case 11032:
								break;

							case 11237:
							case 11239:
								return;

							default:
								replaceWith = " ";
								break;
						}
						break;

					default:
						return;
				}
			}

			ReplaceIfDifferent(change, textRange, replaceWith);
		}

		#endregion

		#region GetNextSignificantToken

		/// <summary>
		/// Looks ahead without consuming: the reader offset is saved and restored, so the main loop
		/// in Format still continues from the current token. The returned token may be a line
		/// terminator, since only whitespace is skipped.
		/// </summary>
		private static IToken GetNextSignificantToken(ITextSnapshotReader reader) {
			int offset = reader.Offset;
			reader.GoToNextToken(t => ( t != null ) && ( t.Id != VBTokenId.Whitespace ));
			IToken token = reader.Token;
			reader.Offset = offset;
			return token;
		}

		#endregion

		#region IndentLevelPop

		/// <summary>
		/// Pops from the top of the stack down to and including the first entry of the given kind
		/// or Unknown, lowering IndentLevel by the same count (never below 0). With stack [If, For,
		/// Sub] and For: index 1 matches, two entries go and IndentLevel drops by 2. Without
		/// searchAncestorLevels only the top entry is checked; returns false when nothing matched
		/// or the kind is null.
		/// </summary>
		private static bool IndentLevelPop(VBFormatData data, IndentLevelKind? indentLevelKind, bool searchAncestorLevels) {
			if ( indentLevelKind.HasValue ) {
				for ( int i = 0; i < data.IndentLevelStack.Count; i++ ) {
					if ( ( data.IndentLevelStack[i] == indentLevelKind.Value ) || ( data.IndentLevelStack[i] == IndentLevelKind.Unknown ) ) {
						int number = i + 1;
						data.IndentLevelStack.RemoveRange(0, number);
						data.IndentLevel = Math.Max(0, data.IndentLevel - number);
						return true;
					}

					if ( !searchAncestorLevels )
						break;
				}
			}

			return false;
		}

		#endregion

		#region IndentLevelPush

		/// <summary>
		/// Called at each line terminator, so a block opened on a line indents from the next line;
		/// the stack and IndentLevel are raised together to stay in step.
		/// </summary>
		private static void IndentLevelPush(VBFormatData data) {
			if ( data.PendingIndentLevelKind == null )
				return;

			data.IndentLevel++;
			data.IndentLevelStack.Insert(0, data.PendingIndentLevelKind.Value);
			data.PendingIndentLevelKind = null;
		}

		#endregion

		#region MapTokenToIndentLevelKind

		/// <summary>
		/// Maps block keywords to their block kind; Else and ElseIf share If, Loop shares Do, Next
		/// shares For, and Catch and Finally share Try, so closers and middle keywords find their
		/// opener on the stack.
		/// </summary>
		private static IndentLevelKind? MapTokenToIndentLevelKind(IToken token) {
			switch ( token.Id ) {
				case VBTokenId.IntClass:
					return IndentLevelKind.Class;

				case VBTokenId.IntModule:
					return IndentLevelKind.Module;

				case VBTokenId.IntFunction:
					return IndentLevelKind.Function;

				case VBTokenId.IntSub:
					return IndentLevelKind.Sub;

				case VBTokenId.IntProperty:
					return IndentLevelKind.Property;

				case VBTokenId.IntGet:
					return IndentLevelKind.Get;

				case VBTokenId.IntSet:
					return IndentLevelKind.Set;

				case VBTokenId.IntWith:
					return IndentLevelKind.With;

				case VBTokenId.IntIf:
				case VBTokenId.IntElse:
				case VBTokenId.IntElseIf:
					return IndentLevelKind.If;

				case VBTokenId.IntSelect:
					return IndentLevelKind.Select;

				case VBTokenId.IntCase:
					return IndentLevelKind.Case;

				case VBTokenId.IntWhile:
					return IndentLevelKind.While;

				case VBTokenId.IntDo:
				case VBTokenId.IntLoop:
					return IndentLevelKind.Do;

				case VBTokenId.IntFor:
				case VBTokenId.IntNext:
					return IndentLevelKind.For;

				case VBTokenId.IntTry:
				case VBTokenId.IntFinally:
				case VBTokenId.IntCatch:
					return IndentLevelKind.Try;

				default:
					return null;
			}
		}

		#endregion

		#region ProcessCommentToken

		/// <summary>
		/// A comment that starts a line is indented at the current level; clearing
		/// LastSignificantTokenId means no between-token spacing is applied to the token after it.
		/// </summary>
		private static void ProcessCommentToken(VBFormatData data, IToken token) {
			if ( data.IsFirstNonWhitespaceTokenOnLine )
				NormalizeLeadingWhitespace(data.Change, true, new TextRange(data.FirstWhitespaceOffset ?? data.LineStartOffset ?? token.StartOffset, token.StartOffset), data.IndentLevel);

			data.FirstWhitespaceOffset = null;
			data.IsFirstNonWhitespaceTokenOnLine = false;
			data.LastSignificantTokenId = null;
		}

		#endregion

		#region ProcessKeywordEndToken

		/// <summary>
		/// When the next significant token names a block kind, the matching level is popped before
		/// this token's own line is indented, so the closing keyword lines up with its opener.
		/// </summary>
		private static void ProcessKeywordEndToken(VBFormatData data, IToken token) {
			bool adjustWhitespace = false;
			IToken nextSignificantToken = GetNextSignificantToken(data.Reader);

			if ( nextSignificantToken != null ) {
				IndentLevelKind? kind = MapTokenToIndentLevelKind(nextSignificantToken);

				if ( kind != null ) {
					IndentLevelPop(data, kind, true);
					// Moving the reader onto the following keyword makes Format's GoToNextToken
					// step past it, so it never reaches ProcessOtherToken and cannot open a new
					// block; the pending kind is cleared for the same reason.
					data.Reader.Offset = nextSignificantToken.StartOffset;
					data.PendingIndentLevelKind = null;
					adjustWhitespace = true;
				}
			}

			ProcessOtherTokenWhitespace(data, token);

			// The gap between this keyword and the skipped one is never seen as a whitespace
			// token, so it is adjusted here directly.
			if ( adjustWhitespace )
				AdjustWhitespaceBetweenTokens(data.Change, new TextRange(token.EndOffset, nextSignificantToken.StartOffset), token.Id, nextSignificantToken.Id);

			data.FirstWhitespaceOffset = null;
			data.IsFirstNonWhitespaceTokenOnLine = false;
			data.LastSignificantTokenId = token.Id;
		}

		#endregion

		#region ProcessKeywordExitToken

		/// <summary>
		/// Same skip-ahead as for End, but without popping: the following block keyword is consumed
		/// so it opens no new block.
		/// </summary>
		private static void ProcessKeywordExitToken(VBFormatData data, IToken token) {
			bool adjustWhitespace = false;
			IToken nextSignificantToken = GetNextSignificantToken(data.Reader);

			if ( nextSignificantToken != null ) {
				switch ( nextSignificantToken.Id ) {
					case VBTokenId.IntDo:
					case VBTokenId.IntFor:
					case VBTokenId.IntFunction:
					case VBTokenId.IntProperty:
					case VBTokenId.IntSelect:
					case VBTokenId.IntSub:
					case VBTokenId.IntTry:
					case VBTokenId.IntWhile:
						data.Reader.Offset = nextSignificantToken.StartOffset;
						adjustWhitespace = true;
						break;
				}
			}

			ProcessOtherTokenWhitespace(data, token);

			if ( adjustWhitespace )
				AdjustWhitespaceBetweenTokens(data.Change, new TextRange(token.EndOffset, nextSignificantToken.StartOffset), token.Id, nextSignificantToken.Id);

			data.FirstWhitespaceOffset = null;
			data.IsFirstNonWhitespaceTokenOnLine = false;
			data.LastSignificantTokenId = token.Id;
		}

		#endregion

		#region ProcessKeywordLoopToken

		/// <summary>
		/// Loop maps to Do, so this closes the nearest Do block before the line is indented and
		/// discards anything pending on the line.
		/// </summary>
		private static void ProcessKeywordLoopToken(VBFormatData data, IToken token) {
			IndentLevelKind? kind = MapTokenToIndentLevelKind(token);

			if ( kind != null ) {
				IndentLevelPop(data, kind, true);
				data.PendingIndentLevelKind = null;
			}

			ProcessOtherTokenWhitespace(data, token);
			data.FirstWhitespaceOffset = null;
			data.IsFirstNonWhitespaceTokenOnLine = false;
			data.LastSignificantTokenId = token.Id;
		}

		#endregion

		#region ProcessKeywordNextToken

		/// <summary>
		/// Next maps to For, closing the nearest For block the same way Loop closes Do.
		/// </summary>
		private static void ProcessKeywordNextToken(VBFormatData data, IToken token) {
			IndentLevelKind? kind = MapTokenToIndentLevelKind(token);

			if ( kind != null ) {
				IndentLevelPop(data, kind, true);
				data.PendingIndentLevelKind = null;
			}

			ProcessOtherTokenWhitespace(data, token);
			data.FirstWhitespaceOffset = null;
			data.IsFirstNonWhitespaceTokenOnLine = false;
			data.LastSignificantTokenId = token.Id;
		}

		#endregion

		#region ProcessLineTerminatorToken

		/// <summary>
		/// Whitespace just before a line terminator is replaced with one space when the
		/// terminator's id is 11002 and deleted otherwise.
		/// </summary>
		private static void ProcessLineTerminatorToken(VBFormatData data, IToken token) {
			if ( data.FirstWhitespaceOffset != null ) {
				if ( token.Id == 11002 )
					ReplaceIfDifferent(data.Change, new TextRange(data.FirstWhitespaceOffset.Value, token.StartOffset), " ");
				else
					data.Change.DeleteText(new TextRange(data.FirstWhitespaceOffset.Value, token.StartOffset));

				data.FirstWhitespaceOffset = null;
			}

			// Any block opened on the finished line is pushed now, so the next line's first token
			// is indented one level deeper.
			IndentLevelPush(data);
			data.IsFirstNonWhitespaceTokenOnLine = true;
			data.LineStartOffset = token.EndOffset;
			data.LastSignificantTokenId = null;
		}

		#endregion

		#region ProcessOtherToken

		/// <summary>
		/// Middle keywords pop before ProcessOtherTokenWhitespace so their own line is outdented to
		/// the opener's level, and UpdatePendingIndentLevelKind then reopens a level for the lines
		/// after them.
		/// </summary>
		private static void ProcessOtherToken(VBFormatData data, IToken token) {
			bool updatePending = true;

			switch ( token.Id ) {
				case VBTokenId.IntCase:
					// Right after Select, Case neither pops nor opens a level, since Select
					// already set the pending kind; otherwise only the top entry may be popped,
					// closing the previous Case.
					updatePending = ( data.LastSignificantTokenId != VBTokenId.IntSelect );
					if ( updatePending )
						IndentLevelPop(data, MapTokenToIndentLevelKind(token), false);
					break;

				case VBTokenId.IntElse:
					// After Case the Else belongs to that Case line, so nothing is popped or
					// opened.
					updatePending = ( data.LastSignificantTokenId != VBTokenId.IntCase );
					if ( updatePending )
						IndentLevelPop(data, MapTokenToIndentLevelKind(token), true);
					break;

				case VBTokenId.IntCatch:
				case VBTokenId.IntElseIf:
				case VBTokenId.IntFinally:
					IndentLevelPop(data, MapTokenToIndentLevelKind(token), true);
					break;

			}

			ProcessOtherTokenWhitespace(data, token);

			if ( updatePending )
				UpdatePendingIndentLevelKind(data, token);

			data.FirstWhitespaceOffset = null;
			data.IsFirstNonWhitespaceTokenOnLine = false;
			data.LastSignificantTokenId = token.Id;
		}

		#endregion

		#region ProcessOtherTokenWhitespace

		/// <summary>
		/// A line's first token gets its leading whitespace set to the current indent level (level
		/// 0 for preprocessor keywords); the range falls back to the line start, or to an empty
		/// range at the token. A later token instead gets its gap to the previous significant token
		/// adjusted.
		/// </summary>
		private static void ProcessOtherTokenWhitespace(VBFormatData data, IToken token) {
			if ( data.IsFirstNonWhitespaceTokenOnLine ) {
				if ( VBTokenId.IsPreprocessorKeywordClassificationType(token.Id) )
					NormalizeLeadingWhitespace(data.Change, true, new TextRange(data.FirstWhitespaceOffset ?? data.LineStartOffset ?? token.StartOffset, token.StartOffset), 0);
				else
					NormalizeLeadingWhitespace(data.Change, true, new TextRange(data.FirstWhitespaceOffset ?? data.LineStartOffset ?? token.StartOffset, token.StartOffset), data.IndentLevel);
			} else if ( data.LastSignificantTokenId != null )
				AdjustWhitespaceBetweenTokens(data.Change, new TextRange(data.FirstWhitespaceOffset ?? token.StartOffset, token.StartOffset), data.LastSignificantTokenId.Value, token.Id);
		}

		#endregion

		#region ProcessToken

		/// <summary>
		/// Dispatches each token to its handler; each handler except ProcessWhitespaceToken ends by
		/// clearing the whitespace run.
		/// </summary>
		private static void ProcessToken(VBFormatData data, IToken token) {
			switch ( token.Id ) {
				case VBTokenId.Whitespace:
					ProcessWhitespaceToken(data, token);
					break;

				case VBTokenId.LineTerminatorStatement:
				case VBTokenId.LineTerminatorMarker:
					ProcessLineTerminatorToken(data, token);
					break;

				case VBTokenId.Remark:
				case VBTokenId.RemarkExtendedXmlStatement:
				case VBTokenId.RemarkXmlStatement:
					ProcessCommentToken(data, token);
					break;

				case VBTokenId.IntEnd:
					ProcessKeywordEndToken(data, token);
					break;

				case VBTokenId.IntExit:
					ProcessKeywordExitToken(data, token);
					break;

				case VBTokenId.IntLoop:
					ProcessKeywordLoopToken(data, token);
					break;

				case VBTokenId.IntNext:
					ProcessKeywordNextToken(data, token);
					break;

				default:
					ProcessOtherToken(data, token);
					break;
			}
		}

		#endregion

		#region ProcessWhitespaceToken

		/// <summary>
		/// Only the first of consecutive whitespace tokens is recorded, so the run spans them all.
		/// </summary>
		private static void ProcessWhitespaceToken(VBFormatData data, IToken token) {
			if ( data.FirstWhitespaceOffset == null )
				data.FirstWhitespaceOffset = token.StartOffset;
		}

		#endregion

		#region UpdatePendingIndentationKind

		/// <summary>
		/// Keeps the first block kind found on a line; each case below returns when the keyword
		/// does not actually open a block.
		/// </summary>
		private static void UpdatePendingIndentLevelKind(VBFormatData data, IToken token) {
			if ( data.PendingIndentLevelKind != null )
				return;

			IndentLevelKind? kind = MapTokenToIndentLevelKind(token);

			if ( kind != null ) {
				switch ( token.Id ) {
					case VBTokenId.IntFunction:
					case VBTokenId.IntSub: {
							// Function and Sub open a level only when the containing node is a
							// method or constructor declaration with a body.
							IAstNode node = GetContainingAstNode(data.Reader);

							if ( ( node != null )
								&& ( ( node.Id == DotNetAstNodeId.MethodDeclaration )
									|| ( node.Id == DotNetAstNodeId.ConstructorDeclaration ) ) ) {
								MethodDeclaration method = node as MethodDeclaration;
								if ( ( method != null ) && ( method.Body != null ) )
									break;

								ConstructorDeclaration constructor = node as ConstructorDeclaration;
								if ( ( constructor != null ) && ( constructor.Body != null ) )
									break;
							}
							return;
						}

					case VBTokenId.IntProperty: {
							IAstNode node = GetContainingAstNode(data.Reader);

							if ( ( node != null ) && ( node.Id == DotNetAstNodeId.PropertyDeclaration ) ) {
								PropertyDeclaration property = node as PropertyDeclaration;
								if ( ( property != null ) && ( property.Body != null ) )
									break;
							}
							return;
						}

					case VBTokenId.IntWith: {
							// With opens no level when the next significant token has id 11005.
							IToken nextSignificantToken = GetNextSignificantToken(data.Reader);
							if ( ( nextSignificantToken != null ) && ( nextSignificantToken.Id == 11005 ) )
								return;
						}
						break;

					case VBTokenId.IntElse:
					case VBTokenId.IntIf: {
							IAstNode node = GetContainingAstNode(data.Reader);

							// If and Else open a level only when the containing node has id 10060,
							// known offsets, a length over 6 and text ending in If.
							if ( ( node != null ) && ( node.Id == 10060 )
								&& ( node.StartOffset != null ) && ( node.EndOffset != null ) && ( ( node.EndOffset - node.StartOffset ) > 6 )
								&& ( string.Compare(data.Reader.Snapshot.GetSubstring(node.EndOffset.Value - 2, 2), "If", StringComparison.OrdinalIgnoreCase) == 0 ) )
								break;

							return;
						}

					case VBTokenId.IntSelect: {
							IAstNode node = GetContainingAstNode(data.Reader);
							if ( ( node != null ) && ( node.Id == 10106 ) )
								return;
						}
						break;

					case VBTokenId.IntWhile:
						// Following the Loop keyword, these keywords are part of that loop line
						// and open no new block.
						if ( ( data.LastSignificantTokenId != null ) && ( data.LastSignificantTokenId.Value == VBTokenId.IntLoop ) )
							return;
						break;

					case VBTokenId.IntDo:
					case VBTokenId.IntFor:
						if ( ( data.LastSignificantTokenId != null ) && ( data.LastSignificantTokenId.Value == VBTokenId.IntLoop ) )
							return;
						break;
				}

				data.PendingIndentLevelKind = kind;
			}
		}

		#endregion

        /// <summary>
        /// Every edit is queued on one change and applied once at the end; the tokens are read from
        /// the unchanged snapshot.
        /// </summary>
        public override void Format(ITextSnapshot snapshot, ITextPositionRangeCollection selectionPositionRanges, TextFormatMode mode = TextFormatMode.Selection) {

            if (snapshot == null) {
                throw new ArgumentNullException("snapshot");
            }

            if (selectionPositionRanges == null || selectionPositionRanges.Count == 0) {
                throw new ArgumentNullException("selectionPositionRanges");
            }
            TextChangeOptions options = new TextChangeOptions();
            options.OffsetDelta = TextChangeOffsetDelta.Span;
            options.RetainSelection = true;
            ITextChange change = snapshot.Document.CreateTextChange(TextChangeTypes.AutoFormat, options);

            // Document mode formats the whole snapshot as one range; otherwise each selection
            // position range becomes its own snapshot range.
            TextSnapshotRange[] ranges = (mode == TextFormatMode.Document ? new[] { snapshot.SnapshotRange } :
                selectionPositionRanges.Select(pr => new TextSnapshotRange(snapshot, snapshot.PositionRangeToTextRange(pr))).ToArray());

            VBFormatData data = null;
            int previousTokenEndOffset = 0;

            foreach (TextSnapshotRange range in ranges) {
                // Each range starts with fresh state, so indentation is rebuilt from the base
                // FormatData for that range.
                data = new VBFormatData(change, range);
                IToken token = data.Reader.Token;

                while (( token != null ) && ( data.Reader.Offset < range.EndOffset ) ) {
                    // Tokens that start before the end of the previously formatted range are
                    // skipped, so a token shared by two ranges is not edited twice.
                    if (token.StartOffset >= previousTokenEndOffset) {
                        ProcessToken(data, token);
                    }

                    data.Reader.GoToNextToken();
                    token = data.Reader.Token;
                }

                previousTokenEndOffset = range.EndOffset;
            }

            // Uses the state left by the last range, including any whitespace run still open at
            // the end.
            EnsureDocumentEndsWithEmptyLine(data, data.FirstWhitespaceOffset);

            change.Apply();
        }

		#region OpeningBraceOnNewLine

		public bool OpeningBraceOnNewLine {
			get { return openingBraceOnNewLine; }
			set { openingBraceOnNewLine = value; }
		}

		#endregion

	}
}
