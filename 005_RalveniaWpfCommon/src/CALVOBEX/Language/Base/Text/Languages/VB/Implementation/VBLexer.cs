using System;
using System.Collections.Generic;
using System.Globalization;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Implementation;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Lexing; 
using ActiproSoftware.Text.Lexing.Implementation; 

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.VB.Implementation
{

	public class VBLexer : DotNetLexerBase 
	{
		private ActiproSoftware.Text.Lexing.Implementation.LexicalStateCollection lexicalStates;		// The lexical states for the lexer
		/// <summary>
		/// '\r' is not listed, so GetPreviousText treats it as ordinary whitespace.
		/// </summary>
		private char[] lineTerminatorChars = new char[] { '\n', '\x0085', '\x2028', '\x2029' };			// Identifies the characters which are considered line terminators
		private static Dictionary<string, int> keywordsCaseInsensitive = new Dictionary<string, int>();	// Holds a mapping of case-insensitive keywords to their token IDs
		private static Dictionary<string, int> keywordsCaseSensitive = new Dictionary<string, int>();	// Holds a mapping of case-sensitive keywords to their token IDs

		/// <summary>
		/// Initializes a new instance of the VBLexer class.
		/// </summary>
		public VBLexer() 
		{
			
			// Initialize
			this.KeyCore = "Visual Basic";
			// These providers must be set before the keyword loop, which reads ids and
			// descriptions from TokenIdProviderCore.
			this.LexicalStateIdProviderCore = new VBLexicalStateId();
			this.TokenIdProviderCore = new VBTokenId();

			// Build a dictionary of all keywords
			lock (keywordsCaseInsensitive) 
			{
				// The keyword maps are static and filled once by the first instance; later
				// instances find them populated. The lock guards only this filling.
				if (keywordsCaseInsensitive.Count == 0)
				{
					for (int id = TokenIdProviderCore.MinId; id <= TokenIdProviderCore.MaxId; id++) 
					{
						if (VBTokenId.IsKeywordClassificationType(id)) 
						{
							// Add both case-sensitive and case-insensitive versions of the token
							string tokenName = TokenIdProviderCore.GetDescription(id);
							if (tokenName != null) {
								// Keys are upper-cased with the invariant culture to match the
								// lookups. The exact description is kept as well, so differently
								// cased input can be flagged as a loose match.
								keywordsCaseInsensitive[tokenName.ToUpperInvariant()] = id;
								keywordsCaseSensitive[tokenName] = id;
							}
						}
					}
				}
			}

			// Initialize the child lexical states
			lexicalStates = new ActiproSoftware.Text.Lexing.Implementation.LexicalStateCollection(this);

			ActiproSoftware.Text.Lexing.Implementation.ProgrammaticLexicalState defaultState = new ActiproSoftware.Text.Lexing.Implementation.ProgrammaticLexicalState(VBLexicalStateId.Default, "Default");
			LexicalStates.Add(defaultState);
			this.DefaultLexicalStateCore = defaultState;

			ActiproSoftware.Text.Lexing.Implementation.ProgrammaticLexicalState documentationCommentState = new ActiproSoftware.Text.Lexing.Implementation.ProgrammaticLexicalState(VBLexicalStateId.DocumentationComment, "Documentation comment");
			// The state is entered and left through programmatic scope matches, not patterns.
			documentationCommentState.LexicalScopes.Add(new ActiproSoftware.Text.Lexing.Implementation.ProgrammaticLexicalScope(new ActiproSoftware.Text.Lexing.Implementation.ProgrammaticLexicalScopeMatch(IsDocumentationCommentStateScopeStart), new ActiproSoftware.Text.Lexing.Implementation.ProgrammaticLexicalScopeMatch(IsDocumentationCommentStateScopeEnd)));
			LexicalStates.Add(documentationCommentState);
			defaultState.ChildLexicalStates.Add(documentationCommentState);

			ActiproSoftware.Text.Lexing.Implementation.ProgrammaticLexicalState preprocessorDirectiveState = new ActiproSoftware.Text.Lexing.Implementation.ProgrammaticLexicalState(VBLexicalStateId.PreprocessorDirective, "Pre-processor directive");
			preprocessorDirectiveState.LexicalScopes.Add(new ActiproSoftware.Text.Lexing.Implementation.ProgrammaticLexicalScope(new ActiproSoftware.Text.Lexing.Implementation.ProgrammaticLexicalScopeMatch(IsPreprocessorDirectiveStateScopeStart), new ActiproSoftware.Text.Lexing.Implementation.ProgrammaticLexicalScopeMatch(IsPreprocessorDirectiveStateScopeEnd)));
			LexicalStates.Add(preprocessorDirectiveState);
			defaultState.ChildLexicalStates.Add(preprocessorDirectiveState);

		}

		/// <summary>
		/// Consumes an XML comment or CDATA section.
		/// </summary>
		/// <param name="reader">An ITextBufferReader.</param>
		private static void ConsumeXmlCommentOrCData(ITextBufferReader reader) 
		{

			// Read the leading <, !
			reader.Read();

			char ch;
			// IsNextText lower-cases what it reads and never moves the reader. The patterns are
			// therefore lower case ("<![CDATA[" matches), and the dashes are read explicitly
			// below.
			if (IsNextText(reader, "--", false)) 
			{

				// Read the leading - -
				reader.Read();
				reader.Read();

				int dashCount = 0;
				while (!reader.IsAtEnd) {

					ch = reader.Read();
					if (ch == '-') 
					{
						// The count stops at 2, so any run of dashes followed by '>' ends the
						// comment, as in "--->". An unclosed comment runs to the end of the
						// buffer.
						dashCount = Math.Min(2, dashCount + 1);
					}
					else if ((ch == '>') && (dashCount == 2)) 
					{
						break;
					}
					else 
					{
						dashCount = 0;
					}

				}
			}
			else if (IsNextText(reader, "[cdata[", false)) 
			{

				// The "[cdata[" text is scanned as content. The section ends at the first "]]>".
				int brackCount = 0;
				while (!reader.IsAtEnd) {

					ch = reader.Read();
					if (ch == ']') 
					{
						brackCount = Math.Min(2, brackCount + 1);
					}
					else if ((ch == '>') && (brackCount == 2)) 
					{
						break;
					}
					else
					{
						brackCount = 0;
					}

				}
			}
			else 
			{
				// Any other "<!" form is consumed as a tag.
				ConsumeXmlTag(reader);
			}

		}

		/// <summary>
		/// Consumes an XML embedded expression.
		/// </summary>
		/// <param name="reader">An ITextBufferReader.</param>
		private static void ConsumeXmlEmbeddedExpression(ITextBufferReader reader) {

			// Read the leading <%
			reader.Read();

			char ch;
			bool encounteredPercent = false;
			// level is 1 for the opening "<%". Each nested "<%" adds one and each "%>" removes
			// one, so "<%= <a><%= 1 %></a> %>" ends at the second "%>".
			int level = 1;
			while (!reader.IsAtEnd) 
			{

				ch = reader.Read();
				if (ch == '%')
				{
					encounteredPercent = true;
					// continue keeps the flag set for the next character, so "%%>" also closes.
					continue;
				}
				else if ((ch == '>') && encounteredPercent) 
				{
					if (--level <= 0) break;
				}
				else if ((ch == '<') && (!reader.IsAtEnd) && (reader.Read() == '%')) 
				{
					level++;
				}

				encounteredPercent = false;

			}

		}

		/// <summary>
		/// Consumes an XML processing instruction.
		/// </summary>
		/// <param name="reader">An ITextBufferReader.</param>
		private static bool ConsumeXmlProcessingInstruction(ITextBufferReader reader) {

			// Read the leading <?
			reader.Read();

			char ch;

			// Check for an xml declaration
			bool isXmlDeclaration = IsNextText(reader, "xml", false);

			// Runs through the first "?>", or to the end of the buffer.
			bool questionMarkEncountered = false;
			while (!reader.IsAtEnd) 
			{

				ch = reader.Read();
				if (ch == '?')
					questionMarkEncountered = true;
				else if ((ch == '>') && (questionMarkEncountered)) 
				{
					break;
				}
				else
				{
					questionMarkEncountered = false;
				}

			}

			return isXmlDeclaration;
		}

		/// <summary>
		/// Consumes an XML tag.
		/// </summary>
		/// <param name="reader">An ITextBufferReader.</param>
		/// <returns>True if a tag is opened; otherwise, false.</returns>
		private static bool ConsumeXmlTag(ITextBufferReader reader) {

			// Reads to the first '>' after the '<' already read. Returns false only when '/'
			// directly precedes '>', which keeps element nesting counts right.
			bool tagOpen = true;
			while (!reader.IsAtEnd) 
			{
				switch (reader.Read()) 
				{
					case '/': 
					{
						tagOpen = (reader.Peek() != '>');
						break;
					}
					case '>': 
					{
						return tagOpen;
					}
					case '<': 
					{
						// An embedded "<%= ... %>" is skipped whole, so a '>' inside it does not
						// close the tag.
						if (IsNextText(reader, "%=", false))
							ConsumeXmlEmbeddedExpression(reader);
						break;
					}
				}
			}

			return tagOpen;

		}

		/// <summary>
		/// Returns the previous token's text before the reader's position.
		/// </summary>
		/// <param name="reader">An ITextBufferReader.</param>
		/// <param name="canScanPastLineTerminators">True if the process can scan past line terminator characters; otherwise, false.</param>
		private string GetPreviousText(ITextBufferReader reader, bool canScanPastLineTerminators) 
		{
			int offset = reader.Offset;
			char ch;
			string result = string.Empty;

			// Collects the letters of the word before the offset, skipping whitespace ahead of it.
			// A non-letter is returned alone if no letters were read, and a line terminator is
			// returned alone when it may not be crossed. With "Dim x As" and the offset at A, the
			// result is "x".
			while (!reader.IsAtStart) 
			{
				ch = reader.ReadReverse();
				if (char.IsWhiteSpace(ch)) 
				{
					if ((!canScanPastLineTerminators) && (Array.IndexOf<char>(lineTerminatorChars, ch) >= 0))
					{
						if (result.Length == 0)
							result = ch.ToString();
						break;
					}
					if (result.Length > 0)
						break;
				}
				else if (char.IsLetter(ch)) 
				{
					result = ch + result;
				}
				else 
				{
					if (result.Length == 0)
						result = ch.ToString();
					break;
				}

				if (reader.IsAtStart)
					break;
				// At most 11 letters are collected.
				if (result.Length > 10)	// Prevent too long of a lookahead
					break;
			}

			while (reader.Offset < offset) reader.Read();

			return result;
		}

		/// <summary>
		/// Indicates whether the next readable text matches the text to look for.
		/// </summary>
		/// <param name="reader">An ITextBufferReader.</param>
		/// <param name="nextText">The text to find.</param>
		/// <param name="allowWhitespaceAndLineContinuations">True if whitespace and line continuations are allowed; otherwise, false.</param>
		private static bool IsNextText(ITextBufferReader reader, string nextText, bool allowWhitespaceAndLineContinuations) {

			// The reader always ends at its starting offset. Each character read is lower-cased,
			// so nextText must be lower case to match.
			int offset = reader.Offset;
			char ch;
			bool success = false;
			int nextTextIndex = 0;

			while (!reader.IsAtEnd) {

				ch = char.ToLowerInvariant(reader.Read());
				if ((ch == nextText[nextTextIndex])) 
				{
					nextTextIndex++;
					while ((nextTextIndex < nextText.Length) && (char.ToLowerInvariant(reader.Read()) == nextText[nextTextIndex]))
						nextTextIndex++;

					if (nextTextIndex == nextText.Length) 
					{
						success = true;
					}
					break;
				}
				else if (!allowWhitespaceAndLineContinuations || !char.IsWhiteSpace(ch)) 
				{
					break;
				}

			}

			while (reader.Offset > offset) reader.ReadReverse();

			return success;

		}

		/// <summary>
		/// Returns a value indicating if the current reader's position is on an XML literal node.
		/// </summary>
		/// <param name="reader">An ITextBufferReader.</param>
		/// <param name="checkNextCharacter">True if the next character to read should be checked; otherwise, false.</param>
		/// <remarks>This method does not adjust the position of the passed reader.</remarks>
		private bool IsXmlLiteral(ITextBufferReader reader, bool checkNextCharacter) 
		{

			// Only a letter, '_', ':', '?' or '!' after '<' can begin an XML name, processing
			// instruction, comment or CDATA. Anything else stays an operator. The decision then
			// rests on the nearest non-whitespace character before '<'.
			if ((!checkNextCharacter) || char.IsLetter(reader.Peek()) || ("_:?!".IndexOf(reader.Peek()) >= 0)) {

				// Look at the position of the last token, skipping all whitespace
				reader.Push();
				try 
				{
					// Steps back over the '<' itself.
					reader.ReadReverse();
					while (!reader.IsAtStart) 
					{

						// Read previous keyword tokens of interest
						char ch = reader.ReadReverse();
						switch (ch) 
						{
							// After '|' or '>', the '<' is taken as a comparison.
							case '|':
							case '>':
							{
								return false;
							}
							// In a parameter or argument list, a "<Name>" followed by ByVal,
							// ByRef, Optional or ParamArray is a parameter attribute, not XML. For
							// example, "(<Out> ByRef x" gives false.
							case '(':
							case ',':
							{

								// The ( or , is the separator for parameter/argument lists
								reader.Pop();
								// Pop then Push returns to just after '<' while keeping a saved
								// position for the finally block.
								reader.Push();

								// Read over the last potential type
								int tagOffset = reader.Offset;
								// The tag text runs through its '>' or to the end of the buffer.
								// IsNextText then looks at what follows it.
								ConsumeXmlTag(reader);
								string tag = reader.GetSubstring(tagOffset, reader.Offset - tagOffset);

								// If the passed type is ByVal, ByRef, etc., return false
								if (IsNextText(reader, "byval", true) || IsNextText(reader, "byref", true) ||
									IsNextText(reader, "optional", true) || IsNextText(reader, "paramarray", true)) 
								{
									return false;
								}

								// If the passed type is an identifier, return false; else true
								if ((tag.Length > 0) && (char.IsLetter(tag[0]) || (tag[0] == '_'))) 
								{
									for (int i = 1; i < tag.Length; i++) 
									{
										if (tag[i] == '_') 
										{
											continue;
										}
										else if (tag[i] == '(') 
										{
											return false;
										}
										else if (!char.IsLetterOrDigit(tag[i])) 
										{
											return true;
										}
									}
								}

								return true;

							}
							// A '<' at the start of a line is XML only when the previous line ends
							// in a '_' continuation and the text before that continuation would
							// itself accept a literal. The recursive call skips the next-character
							// check.
							case '\n': 
							{

								// Check to see if a line continuation exists
								while (!reader.IsAtStart) 
								{
									ch = reader.ReadReverse();
									if (ch == '\n') 
									{
										return false;
									}
									if (!char.IsWhiteSpace(ch)) 
									{
										if ((ch != '_') || (!IsXmlLiteral(reader, false))) 
										{
											return false;
										}

										return true;
									}
								}

								return false;

							}
							// After an operator or '.', the '<' begins an operand and is read as
							// XML, as in "x = <a/>".
							case '&':
							case '*':
							case '+':
							case '-':
							case '.':
							case '/':
							case '<':
							case '=':
							case '\\':
							case '^':
							{
								return true;
							}
							default: 
							{
								// Other whitespace, including '\r', is skipped. Any other
								// non-letter character gives false.
								if (!char.IsWhiteSpace(ch)) 
								{

									if (char.IsLetter(ch))
									{

										// Peek over an alphanumeric symbol to see if it's followed by an Xml token
										int tokenEndOffset = reader.Offset;
										int tokenStartOffset = tokenEndOffset + 1;
										while (!reader.IsAtStart)
										{
											ch = reader.ReadReverse();
											if (!char.IsLetter(ch))
												break;
											tokenEndOffset--;
										}

										// Check the keyword
										int keywordId;
										string tempString = reader.GetSubstring(tokenEndOffset, tokenStartOffset - tokenEndOffset);
										// Only keywords with ids from FirstKeyword through LastKeyword can
										// precede a literal. An identifier before '<' makes it a
										// comparison.
										if ((keywordsCaseInsensitive.TryGetValue(tempString.ToUpperInvariant(), out keywordId)) && (keywordId >= VBTokenId.FirstKeyword) && (keywordId <= VBTokenId.LastKeyword))
										{

											// Handle the AS keyword separately, as it precedes an Xml literal in some areas but is within an XmlAttribute in others
											if (tempString.ToUpperInvariant() == "AS")
											{
												return false;
											}

											return true;
										}
									}

									return false;

								}
								break;
							}
						}

					}
				}
				finally 
				{
					// Reset the position of the passed reader
					reader.Pop();
				}
			}

			return false;
		}

		/// <summary>
		/// Returns a mergable lexer result that has determined whether or not the current reader position ends the documentation comment lexical state.
		/// </summary>
		/// <param name="reader">An ITextBufferReader.</param>
		/// <param name="lexicalScope">The lexical scope to use.</param>
		private ActiproSoftware.Text.Lexing.MergableLexerResult IsDocumentationCommentStateScopeEnd(ITextBufferReader reader, ILexicalScope lexicalScope) 
		{

			// The state ends at each line terminator, so every ''' line is its own scope.
			if (reader.Peek() == '\n') 
			{
				reader.Read();
				return new MergableLexerResult(MatchType.ExactMatch, new LexicalScopeTokenData(lexicalScope, VBTokenId.LineTerminator));
			}

			return MergableLexerResult.NoMatch;
		}

		/// <summary>
		/// Returns a mergable lexer result that has determined whether or not the current reader position starts the documentation comment lexical state.
		/// </summary>
		/// <param name="reader">An ITextBufferReader.</param>
		/// <param name="lexicalScope">The lexical scope to use.</param>
		private ActiproSoftware.Text.Lexing.MergableLexerResult IsDocumentationCommentStateScopeStart(ITextBufferReader reader, ILexicalScope lexicalScope) 
		{

			// Three apostrophes open the state. Fewer are unread so a plain comment lexes
			// normally.
			if (reader.Peek() == '\'') 
			{
				reader.Read();
				if (reader.Peek() == '\'') 
				{
					reader.Read();
					if (reader.Peek() == '\'') 
					{
						reader.Read();
						return new MergableLexerResult(MatchType.ExactMatch, new LexicalScopeTokenData(lexicalScope, VBTokenId.BlockCommentStart));
					}
					reader.ReadReverse();
				}
				reader.ReadReverse();
			}
			
			return MergableLexerResult.NoMatch;
		}

		/// <summary>
		/// Returns a mergable lexer result that has determined whether or not the current reader position ends the Imports statement lexical state.
		/// </summary>
		/// <param name="reader">An ITextBufferReader.</param>
		/// <param name="lexicalScope">The lexical scope to use.</param>
		private ActiproSoftware.Text.Lexing.MergableLexerResult IsImportsStatementStateScopeEnd(ITextBufferReader reader, ILexicalScope lexicalScope) 
		{
			// Check for the end of the line
			if (reader.Peek() == '\n') 
			{
				reader.Read();
				return new MergableLexerResult(MatchType.ExactMatch, new LexicalScopeTokenData(lexicalScope, VBTokenId.LineTerminator));
			}
			return MergableLexerResult.NoMatch;
		}

		/// <summary>
		/// Returns a value indicating if the current reader position is within a comment.
		/// </summary>
		/// <param name="reader">An ITextBufferReader.</param>
		private static bool IsInComment(ITextBufferReader reader) 
		{
			// The reader is not moved back to this offset afterward, so callers must restore it
			// themselves.
			int offset = reader.Offset;

			// Move back until we hit a line terminator or the beginning of the text
			while (!reader.IsAtStart) 
			{
				if (reader.PeekReverse() == '\n')
				{
					break;
				}
				reader.ReadReverse();
			}

			// Move forward until we hit the offset of the passed reader
			while (reader.Offset < offset) 
			{
				char ch = reader.Read();
				switch (ch) 
				{
					case '\'':
						return true;
					case 'R':
					case 'r':
					{
						if (reader.Offset >= offset)
							break;

						char chNext = reader.Read();
						if (((chNext == 'E') || (chNext == 'e')) && (reader.Offset < offset)) 
						{
							chNext = reader.Read();
							if (((chNext == 'M') || (chNext == 'm')) && (reader.Offset < offset) && (char.IsWhiteSpace(reader.Read()))) 
							{
								return true;
							}
						}

						break;
					}
					case '"': 
					{
						while (reader.Offset < offset) 
						{
							if (reader.Read() == '"')
								break;
						}
						break;
					}
				}
			}

			return false;

		}

		/// <summary>
		/// Returns a mergable lexer result that has determined whether or not the current reader position ends the pre-processor directive lexical state.
		/// </summary>
		/// <param name="reader">An ITextBufferReader.</param>
		/// <param name="lexicalScope">The lexical scope to use.</param>
		private ActiproSoftware.Text.Lexing.MergableLexerResult IsPreprocessorDirectiveStateScopeEnd(ITextBufferReader reader, ILexicalScope lexicalScope) 
		{
			// Check for the end of the line
			if (reader.Peek() == '\n') 
			{
				reader.Read();
				return new MergableLexerResult(MatchType.ExactMatch, new LexicalScopeTokenData(lexicalScope, VBTokenId.LineTerminator));
			}
		
			return MergableLexerResult.NoMatch;
		}

		/// <summary>
		/// Returns a mergable lexer result that has determined whether or not the current reader position starts the pre-processor directive lexical state.
		/// </summary>
		/// <param name="reader">An ITextBufferReader.</param>
		/// <param name="lexicalScope">The lexical scope to use.</param>
		private ActiproSoftware.Text.Lexing.MergableLexerResult IsPreprocessorDirectiveStateScopeStart(ITextBufferReader reader, ILexicalScope lexicalScope) 
		{

			// '#' opens a directive only when just whitespace precedes it on the line, so a
			// mid-line date such as "#1/2/2003#" is not a directive.
			if ((reader.Peek() == '#') && (reader.IsWhitespaceOnlyBeforeOnLine)) 
			{
				reader.Read();

				int offset = reader.Offset;
				while (!reader.IsAtEnd && char.IsLetter(reader.Peek()))
				{
					reader.Read();
				}
				string name = (reader.Offset != offset ? reader.GetSubstring(offset, reader.Offset - offset) : null);

				MatchType matchType = MatchType.ExactMatch;
				int tokenId = -2;

				if (name != null) 
				{

					switch (name.ToUpperInvariant()) 
					{
						// These names take a second word, read after spaces on the same line, so
						// "#End  If" becomes "End If". With no following word, the reader returns
						// to just after the first word.
						case "END":
						case "DISABLE":
						case "ENABLE": 
						{
							int spaceOffset = reader.Offset;
							while (!reader.IsAtEnd) 
							{
								// Break on a line terminator
								if ((reader.Peek() == '\n') || (!char.IsWhiteSpace(reader.Peek()))) 
								{
									break;
								}
								reader.Read();
							}

							// Get the text between name and the next part
							while (!reader.IsAtEnd) 
							{
								if (!char.IsLetter(reader.Peek()))
									break;
								reader.Read();
							}
							string tempName = (reader.Offset != spaceOffset ? reader.GetSubstring(spaceOffset, reader.Offset - spaceOffset).Trim() : null);
							if (tempName != null) 
							{
								name = name + " " + tempName;
							}
							else 
							{
								reader.Offset = spaceOffset;
							}
							break;
						}
					}

					// Matching ignores case. Other casing, such as "#region", gives a loose match.
					switch (name.ToUpperInvariant())
					{
						case "CONST": 
							tokenId = VBTokenId.KeyPreprocessorConstKeyword;
							if (name != "Const")
								matchType = MatchType.LooseMatch;
							break;
						case "DISABLE WARNING": 
							tokenId = VBTokenId.KeyPreprocessorDisableWarningKeyword;
							if (name != "Disable Warning")
								matchType = MatchType.LooseMatch;
							break;
						case "ELSE": 
							tokenId = VBTokenId.KeyPreprocessorElseKeyword;
							if (name != "Else")
								matchType = MatchType.LooseMatch;
							break;
						case "ELSEIF": 
							tokenId = VBTokenId.KeyPreprocessorElseIfKeyword;
							if (name != "ElseIf")
								matchType = MatchType.LooseMatch;
							break;
						case "ENABLE WARNING":
							tokenId = VBTokenId.KeyPreprocessorEnableWarningKeyword;
							if (name != "Enable Warning")
								matchType = MatchType.LooseMatch;
							break;
						case "END EXTERNALSOURCE": 
							tokenId = VBTokenId.KeyPreprocessorEndExternalSourceKeyword;
							if (name != "End ExternalSource")
								matchType = MatchType.LooseMatch;
							break;
						case "END IF": 
							tokenId = VBTokenId.KeyPreprocessorEndIfKeyword;
							if (name != "End If")
								matchType = MatchType.LooseMatch;
							break;
						case "END REGION": 
							tokenId = VBTokenId.KeyPreprocessorEndRegionKeyword;
							if (name != "End Region")
								matchType = MatchType.LooseMatch;
							break;
						case "EXTERNALCHECKSUM":
							tokenId = VBTokenId.KeyPreprocessorExternalChecksumKeyword; 
							if (name != "ExternalChecksum")
								matchType = MatchType.LooseMatch;
							break;
						case "EXTERNALSOURCE": 
							tokenId = VBTokenId.KeyPreprocessorExternalSourceKeyword;
							if (name != "ExternalSource")
								matchType = MatchType.LooseMatch;
							break;
						case "IF": 
							tokenId = VBTokenId.KeyPreprocessorIfKeyword;
							if (name != "If")
								matchType = MatchType.LooseMatch;
							break;
						case "REGION": 
							tokenId = VBTokenId.KeyPreprocessorRegionKeyword;
							if (name != "Region")
								matchType = MatchType.LooseMatch;
							break;
					}
				}

				// Check for a valid token
				if (tokenId == -2) 
				{
					// offset is just after '#', so this stops with the reader before '#', leaving
					// it for the default state.
					while (reader.Offset >= offset)
						reader.ReadReverse();
				}
				else 
				{
					return new MergableLexerResult(matchType, new LexicalScopeTokenData(lexicalScope, tokenId));
				}
			}
		
			return MergableLexerResult.NoMatch;
		}

		/// <summary>
		/// Returns a mergable lexer result that has determined whether or not the current reader position ends the Imports XmlNamespace clause lexical state.
		/// </summary>
		/// <param name="reader">An ITextBufferReader.</param>
		/// <param name="lexicalScope">The lexical scope to use.</param>
		private ActiproSoftware.Text.Lexing.MergableLexerResult IsXmlNamespaceImportsClauseStateScopeEnd(ITextBufferReader reader, ILexicalScope lexicalScope) 
		{

			switch (reader.Peek()) 
			{
				case '\n':
				{
					// Just read the line terminator
					reader.Read();
					return new MergableLexerResult(MatchType.ExactMatch, new LexicalScopeTokenData(lexicalScope, VBTokenId.LineTerminator));
				}
				case '>':
				{
					// Just read the symbol
					reader.Read();
					return new MergableLexerResult(MatchType.ExactMatch, new LexicalScopeTokenData(lexicalScope, VBTokenId.GreaterThan));
				}
			}
			return MergableLexerResult.NoMatch;
		}

		/// <summary>
		/// Returns a mergable lexer result that has determined whether or not the current reader position starts the Imports XmlNamespace clause lexical state.
		/// </summary>
		/// <param name="reader">An ITextBufferReader.</param>
		/// <param name="lexicalScope">The lexical scope to use.</param>
		private ActiproSoftware.Text.Lexing.MergableLexerResult IsXmlNamespaceImportsClauseStateScopeStart(ITextBufferReader reader, ILexicalScope lexicalScope) 
		{
			// Check for the <
			if (reader.Peek() == '<') 
			{
				reader.Read();
				return new MergableLexerResult(MatchType.ExactMatch, new LexicalScopeTokenData(lexicalScope, VBTokenId.LessThan));
			}
		
			return MergableLexerResult.NoMatch;
		}

		/// <summary>
		/// Consumes a Visual Basic date literal.
		/// </summary>
		/// <param name="reader">An ITextBufferReader.</param>
		private static int ParseDateLiteral(ITextBufferReader reader) 
		{

			// Read the #
			reader.Read();

			// The caller has checked the first character after '#'. A date ends at its closing '#'
			// or before a line terminator, so it never spans lines.
			while (!reader.IsAtEnd) 
			{
				switch (reader.Peek())
				{
					case '\n':
					{
						return VBTokenId.Date;
					}
					case '#':
					{
						reader.Read();
						return VBTokenId.Date;
					}
				}

				reader.Read();
			}

			return VBTokenId.Date;

		}

		/// <summary>
		/// Consumes a Visual Basic XML double-quoted namespace value.
		/// </summary>
		/// <param name="reader">An ITextBufferReader.</param>
		private static int ParseDoubleQuoteXmlNamespaceValue(ITextBufferReader reader) 
		{
			while (!reader.IsAtEnd) 
			{
				if (reader.Peek() == '\n')
					break;

				if (reader.Read() == '"') 
				{
					break;
				}
			}
			
			return VBTokenId.StringDoubleQuoted;

		}

		/// <summary>
		/// Consumes a Visual Basic identifier.
		/// </summary>
		/// <param name="reader">An ITextBufferReader.</param>
		/// <param name="ch">The initial character read.</param>
		/// <param name="isEscaped">A value indicating whether the identifier is escaped.</param>
		/// <param name="isLooseMatch">A value indicating whether or not the result token is an exact keyword match.</param>
		/// <returns>The id of the token that was scanned.</returns>
		private int ParseIdentifier(ITextBufferReader reader, char ch, bool isEscaped, ref bool isLooseMatch) 
		{

			bool carefullyReadPreviousLines = true;
			// identifierEnd holds the offset of ch, the first character of the word, not its end.
			// The substrings below run from it to the reader offset.
			int identifierEnd = reader.Offset - 1;

			int lineContinuationCount = 0;
			// Rewind to check for any line continuations
			reader.ReadReverse();
			while (!reader.IsAtStart) 
			{
				char currCh = reader.ReadReverse();
				if (currCh == '.') 
				{
					if (lineContinuationCount > 0)
					{
						// A dot on an earlier line that sits inside a comment is not a member
						// access, so keywords stay enabled.
						if (IsInComment(reader))
						{
							break;
						}
					}
					// A preceding '.', even across one '_' continuation, marks a member name. The
					// keyword lookup below is then skipped, so in "x.End" End lexes as an
					// identifier.
					carefullyReadPreviousLines = false;
					break;
				}
				else if ((currCh == ' ') || (currCh == '\t'))
				{
					continue;
				}
				else if (currCh == '\n') 
				{
					// A second line terminator without a '_' continuation ends the search. Each
					// '_' continuation cancels its own count.
					if (++lineContinuationCount > 1)
						break;
					if (reader.PeekReverse() == '_') 
					{
						reader.ReadReverse();
						lineContinuationCount--;
						// A '_' inside a comment does not continue the line.
						if (IsInComment(reader))
						{
							break;
						}
					}
				}
				else 
				{
					break;
				}
			}
			// IsInComment leaves the reader wherever its scan stopped, so the offset must be
			// restored here, just after ch.
			reader.Offset = identifierEnd + 1;

			while (!reader.IsAtEnd) 
			{
				char nextCh = reader.Read();
				if (char.IsLetterOrDigit(nextCh) || (nextCh == '_')) 
				{
					continue;
				}
				else if (nextCh > 255) // Check for unicode
				{
					UnicodeCategory unicodeCategory = char.GetUnicodeCategory(nextCh);
					switch (unicodeCategory)
					{
						case UnicodeCategory.NonSpacingMark:
						case UnicodeCategory.SpacingCombiningMark:
						case UnicodeCategory.LetterNumber:
						case UnicodeCategory.Format:
						case UnicodeCategory.ConnectorPunctuation:
						{
							continue;
						}
					}
				}

				reader.ReadReverse();
				break;
			}

			// Check for an escaped identifier
			if (isEscaped) 
			{
				// Read the closing bracket
				if (reader.Peek() == ']')
					reader.Read();
				// An escaped name such as "[Date]" is never a keyword. The ']' is read when
				// present.
				return VBTokenId.Identifier;
			}

			// Check for an underscore, which represents a line continuation
			if ((ch == '_') && (identifierEnd == reader.Offset - 1) && (identifierEnd > 0)) 
			{
				// A lone '_' not at the start of the buffer is a line continuation. "_a" stays an
				// identifier.
				return VBTokenId.LineContinuation;
			}

			if ((ch == 'R') || (ch == 'r')) 
			{
				// Exactly "REM" in any case takes the rest of the line, stopping before the line
				// terminator.
				if ((reader.Offset - identifierEnd == 3) && (reader.GetSubstring(identifierEnd, reader.Offset - identifierEnd).ToUpperInvariant() == "REM")) 
				{
					while (!reader.IsAtEnd) 
					{
						if (reader.Peek() == '\n')
							break;
						reader.Read();
					}
					return VBTokenId.Remark;
				}
			}

			// Check for a type character
			if (!reader.IsAtEnd) 
			{
				// A type character ends the word, so a suffixed name such as "If%" is never a
				// keyword. '&' is left unread so it starts the next token.
				char peekCh = reader.Peek();
				switch (peekCh) 
				{
					case '#':
					case '%':
					case '@':
					{
						reader.Read();
						return VBTokenId.Identifier;
					}
					case '&': 
					{
						return VBTokenId.Identifier;
					}
					case '$': 
					{
						reader.Read();
						// Check for MID$
						if (string.Compare(reader.GetSubstring(identifierEnd, reader.Offset - identifierEnd), "MID$", StringComparison.OrdinalIgnoreCase) == 0) 
						{
							return VBTokenId.FunctionMidDollar;
						}
						return VBTokenId.Identifier;
					}
					case '!': 
					{
						// In "a!b" the '!' is unread when a name follows, leaving it as a separate
						// token.
						reader.Read();
						ch = reader.Peek();
						if ((char.IsLetter(ch)) || (ch == '_'))
						{
							reader.ReadReverse();
						}
						return VBTokenId.Identifier;
					}
				}
			}

			// Check for an exact keyword match (e.g. Dim x As) first
			if (carefullyReadPreviousLines && (((ch >= 'A') && (ch <= 'Z')) || ((ch >= 'a') && (ch <= 'z')))) 
			{
				// Check for a keyword
				int keywordId;
				// Only words starting with an ASCII letter, and not after a member-access '.', are
				// looked up.
				string tempString = reader.GetSubstring(identifierEnd, reader.Offset - identifierEnd);
				if (keywordsCaseInsensitive.TryGetValue(tempString.ToUpperInvariant(), out keywordId)) 
				{
					// The As keyword is lexed as an identifier
					if (keywordId == VBTokenId.As) 
					{
						// "As" is always returned as Identifier. Push and Pop keep the reader at
						// the end of the word.
						reader.Push();
						try 
						{
							reader.Offset = identifierEnd;
							string previousText = GetPreviousText(reader, false).ToUpperInvariant();
							return VBTokenId.Identifier;
						}
						finally 
						{
							reader.Pop();
						}
					}
					
					// A word found only through the upper-cased map differs in case from the
					// keyword's description, so the result is a loose match.
					isLooseMatch = !keywordsCaseSensitive.ContainsKey(tempString);
					return keywordId;
				}
			}
		
			return VBTokenId.Identifier;
		}

		/// <summary>
		/// Consumes a Visual Basic number.
		/// </summary>
		/// <param name="reader">An ITextBufferReader.</param>
		/// <param name="ch">The initial character read.</param>
		/// <param name="isHex">A value indicating whether the number is hexadecimal.</param>
		/// <param name="isOctal">A value indicating whether the number is octal.</param>
		/// <param name="isBinary">A value indicating whether the number is binary.</param>
		/// <returns>The id of the token that was scanned.</returns>
		private static int ParseNumber(ITextBufferReader reader, char ch, bool isHex, bool isOctal, bool isBinary) 
		{

			int tokenId = VBTokenId.NumberDecimal;
			if (isHex) 
			{
				DotNetLexerBase.ConsumeDigits(reader, '0', IsHexDigit);
				tokenId = VBTokenId.NumberHex;
			}
			else if (isOctal) 
			{
				DotNetLexerBase.ConsumeDigits(reader, '0', IsOctalDigit);
				tokenId = VBTokenId.NumberOctal;
			}
			else if (isBinary) 
			{
				DotNetLexerBase.ConsumeDigits(reader, '0', IsBinaryDigit);
				tokenId = VBTokenId.NumberBinary;
			}
			else 
			{

				if (ch != '.')
					DotNetLexerBase.ConsumeDigits(reader, ch, IsDecimalDigit);

				// A '.' belongs to the number only when a digit follows. Otherwise it is unread
				// and the number stays decimal, so "5.ToString" gives 5 and then a Dot.
				if ((ch == '.') || (reader.Peek() == '.')) 
				{
					tokenId = VBTokenId.NumberFloatingPointDouble;
					if (ch != '.')
						ch = reader.Read();

					if (IsDecimalDigit(reader.Peek())) 
					{
						DotNetLexerBase.ConsumeDigits(reader, ch, IsDecimalDigit);
					}
					else 
					{
						reader.ReadReverse();
						tokenId = VBTokenId.NumberDecimal;
					}
				}

				// An 'e' or 'E' makes the number floating point, with an optional sign.
				if (char.ToLowerInvariant(reader.Peek()) == 'e') 
				{
					tokenId = VBTokenId.NumberFloatingPointDouble;
					ch = reader.Read();
					if ("+-".IndexOf(reader.Peek()) != -1) 
						ch = reader.Read();
					DotNetLexerBase.ConsumeDigits(reader, ch, IsDecimalDigit);
				}

				// The suffixes F, D and R all give the floating-point token.
				if ("FfDdRr".IndexOf(reader.Peek()) >= 0) 
				{
					tokenId = VBTokenId.NumberFloatingPointDouble;
					reader.Read();
				}

			}

			switch (tokenId) 
			{
				case VBTokenId.NumberBinary:
				case VBTokenId.NumberDecimal:
				case VBTokenId.NumberHex:
				case VBTokenId.NumberOctal: 
				{
					// The integer suffixes are %, &, I, L, S, or U followed by I, L or S; a lone U
					// is unread. "10UL" consumes both letters.
					char peekChar = char.ToUpperInvariant(reader.Peek());
					switch (peekChar) 
					{
						case '%':
						case '&':
						case 'I':
						case 'L':
						case 'S':
						{
							reader.Read();
							break;
						}
						case 'U': 
						{
							reader.Read();
							peekChar = char.ToUpperInvariant(reader.Peek());
							switch (peekChar) 
							{
								case 'I':
								case 'L':
								case 'S':
								{
									reader.Read();
									break;
								}
								default: 
								{
									reader.ReadReverse();
									break;
								}
							}
							break;
						}
					}

					// One more '%' or '&' is consumed. '!', '#' or '@' are consumed only on a
					// plain decimal, so "5!" is one token while "&HFF!" leaves the '!'.
					peekChar = char.ToUpperInvariant(reader.Peek());
					switch (peekChar) 
					{
						case '%':
						case '&':
						{
							reader.Read();
							break;
						}
						case '!':
						case '#':
						case '@':
						{
							if (tokenId == VBTokenId.NumberDecimal)
								reader.Read();
							break;
						}
					}

					break;
				
				}
				case VBTokenId.NumberFloatingPointDouble: 
				{
					char peekChar = char.ToUpperInvariant(reader.Peek());
					switch (peekChar) 
					{
						case '!':
						case '#':
						case '@': 
						{
							reader.Read();
							break;
						}
					}

					break;

				}
			}

			return tokenId;
		}

		/// <summary>
		/// Consumes a Visual Basic single-line comment.
		/// </summary>
		/// <param name="reader">An ITextBufferReader.</param>
		private static int ParseSingleLineComment(ITextBufferReader reader)
		{
			while ((!reader.IsAtEnd) && (reader.Peek() != '\n'))
			{
				reader.Read();
			}
			return VBTokenId.SingleLineComment;
		}

		/// <summary>
		/// Consumes a Visual Basic XML single-quoted namespace value.
		/// </summary>
		/// <param name="reader">An ITextBufferReader.</param>
		private static int ParseSingleQuoteXmlNamespaceValue(ITextBufferReader reader) 
		{

			while (!reader.IsAtEnd) 
			{
				if (reader.Peek() == '\n')
					break;

				if (reader.Read() == '\'') 
				{
					break;
				}
			}
			
			return VBTokenId.StringDoubleQuoted;

		}

		/// <summary>
		/// Consumes a Visual Basic string literal.
		/// </summary>
		/// <param name="reader">An ITextBufferReader.</param>
		/// <param name="isInterpolated">A value indicating whether the string is interpolated.</param>
		private static int ParseStringLiteral(ITextBufferReader reader, bool isInterpolated) 
		{

			// Read until the end of the string
			int offset = reader.Offset;
			bool endEncountered = false;
			// bracketDepth is above 0 inside an interpolation hole, where quotes do not end the
			// string.
			int bracketDepth = 0;
			// An unclosed string runs to the end of the buffer.
			while (reader.Offset < reader.Length) 
			{
				switch (reader.Read()) 
				{
					case '"': 
					{
						if (bracketDepth == 0) 
						{
							if (reader.Peek() == '"') 
							{
								// The quote character was escaped
								reader.Read();
							}
							else 
							{
								endEncountered = true;
							}
						}
						break;
					}
					// Outside a hole, a line terminator stays part of the string. Inside one, it
					// ends the string and is left for the next token.
					case '\n': 
					{
						if (bracketDepth > 0) 
						{
							// String literals cannot span across lines
							reader.ReadReverse();
							endEncountered = true;
						}
						break;
					}
					case '{': 
					{
						if (isInterpolated) 
						{
							// "{{" outside a hole is an escaped brace, not a hole.
							if ((bracketDepth == 0) && (reader.Peek() == '{')) 
							{
								reader.Read();
							}
							else 
							{
								bracketDepth++;
							}
						}
						break;
					}
					case '}': 
					{
						if (bracketDepth > 0) 
						{
							// Unlike C#, the bracketDepth can only be 1 within a VB string literal, since it is still in the context of the string literal until the interpolated expression is closed
							bracketDepth--;
						}
						break;
					}
				}

				if (endEncountered) 
					break;
			}

			// Check for a character literal
			if ((!isInterpolated) && (!reader.IsAtEnd) && (reader.Offset > offset) && (reader.PeekReverse() == '"') && (char.ToUpperInvariant(reader.Peek()) == 'C'))
			{
				// A 'c' or 'C' right after the closing quote makes a character literal, as in
				// "A"c.
				reader.Read();
				return VBTokenId.StringCharacter;
			}

			return isInterpolated ? VBTokenId.InterpolatedStringDoubleQuoted : VBTokenId.StringDoubleQuoted;
		}

		/// <summary>
		/// Consumes a Visual Basic XML attribute.
		/// </summary>
		/// <param name="reader">An ITextBufferReader.</param>
		private static int ParseXmlAttribute(ITextBufferReader reader)
		{
			// Name characters include '-', '.', ':' and '_'. A closing '>' is part of the token,
			// which covers the "@<name>" form. Any other character ends the name and is left
			// unread.
			while (!reader.IsAtEnd) 
			{
				char ch = reader.Read();
				switch (ch)
				{
					case '-':
					case '.':
					case ':':
					case '_':
					{
						continue;
					}
					case '>':
					{
						return VBTokenId.XmlAttribute;
					}
					default:
					{
						if (!char.IsLetterOrDigit(ch))
						{
							reader.ReadReverse();
							return VBTokenId.XmlAttribute;
						}
						break;
					}
				}
			}

			return VBTokenId.XmlAttribute;
		}

		/// <summary>
		/// Consumes a Visual Basic XML literal.
		/// </summary>
		/// <param name="reader">An ITextBufferReader.</param>
		private static int ParseXmlLiteral(ITextBufferReader reader) 
		{

			bool assumeIsXmlLiteral = false;
			bool isXmlDeclaration = false;

			// Check for an Imports clause
			reader.Push();
			char ch;
			try 
			{
				// A '.' just before '<' on the same line marks an axis such as "x.<child>". In
				// that case only the single tag is consumed, not element content.
				reader.ReadReverse();
				while (!reader.IsAtStart) 
				{
					ch = reader.ReadReverse();
					if (ch == '.') 
					{
						assumeIsXmlLiteral = true;
						break;
					}
					else if ((ch == '\n') || (!char.IsWhiteSpace(ch))) 
					{
						break;
					}
				}
			}
			finally 
			{
				reader.Pop();
			}

			// Get the symbol after <
			switch (reader.Peek()) 
			{
				case '!': 
				{
					// Consume XML comment or CDATA section
					ConsumeXmlCommentOrCData(reader);
					return VBTokenId.XmlLiteral;
				}
				case '?': 
				{
					// Consume XML processing instruction
					if (!ConsumeXmlProcessingInstruction(reader))
					{
						return VBTokenId.XmlLiteral;
					}
					isXmlDeclaration = true;
					// After a declaration, whitespace, comments and further instructions are
					// skipped until the root element's '<'. An embedded expression ends the token
					// there, and any other text is unread and ends it.
					while (!reader.IsAtEnd) 
					{
						ch = reader.Read();
						if (ch == '<') 
						{
							switch (reader.Peek()) 
							{
								case '!': 
								{
									if (IsNextText(reader, "!--", false)) 
									{
										ConsumeXmlCommentOrCData(reader);
										continue;
									}
									break;
								}
								case '%': 
								{
									ConsumeXmlEmbeddedExpression(reader);
									return VBTokenId.XmlLiteral;
								}
								case '?': 
								{
									ConsumeXmlProcessingInstruction(reader);
									continue;
								}
							}

							if (char.IsLetter(reader.Peek()) || ("_:?!".IndexOf(reader.Peek()) != -1)) 
							{
								// The reader stays just after the root element's '<' for
								// ConsumeXmlTag below.
								break;
							}
							else 
							{
								reader.ReadReverse();
								return VBTokenId.XmlLiteral;
							}
						}
						else if (!char.IsWhiteSpace(ch)) 
						{
							reader.ReadReverse();
							return VBTokenId.XmlLiteral;
						}
					}
					break;
				}
				default: 
				{
					// Check for xmlns:
					assumeIsXmlLiteral |= IsNextText(reader, "xmlns:", false);
					break;
				}
			}

			// A self-closing root such as "<a/>" returns false, so the token ends after it.
			if ((ConsumeXmlTag(reader)) && (!assumeIsXmlLiteral)) 
			{
				// level counts open elements. In "<a><b/></a>" it starts at 1, "<b/>" leaves it
				// there, and "</" brings it to 0, where the end tag is consumed and the token
				// ends.
				int level = 1;
				bool reachedEndTags = false;

				// Read up to the end
				while ((!reachedEndTags) && (!reader.IsAtEnd)) 
				{

					ch = reader.Read();
					if (ch == '<') 
					{

						switch (reader.Peek()) 
						{
							case '?': 
							{
								// Embed processing instruction
								ConsumeXmlProcessingInstruction(reader);
								break;
							}
							case '!': 
							{
								ConsumeXmlCommentOrCData(reader);
								break;
							}
							case '/': 
							{
								if (--level <= 0) 
								{
									// Read the ending /
									ConsumeXmlTag(reader);
									reachedEndTags = true;
								}
								break;
							}
							case '%': 
							{
								ConsumeXmlEmbeddedExpression(reader);
								break;
							}
							default:
							{
								if (ConsumeXmlTag(reader))
									level++;
								break;
							}
						}

					}
				}
			}

			// Back up over any trailing whitespace
			if (isXmlDeclaration) 
			{
				// Comments and instructions after the root still belong to the document. endOffset
				// marks the last of them, so the rewind below drops only trailing whitespace and
				// stops before other text.
				int endOffset = reader.Offset;
				while (!reader.IsAtEnd) 
				{
					ch = reader.Read();
					if (ch == '<') 
					{
						switch (reader.Peek()) 
						{
							case '!': 
							{
								if (IsNextText(reader, "!--", false)) 
								{
									ConsumeXmlCommentOrCData(reader);
									endOffset = reader.Offset;
									continue;
								}
								break;
							}
							case '?': 
							{
								ConsumeXmlProcessingInstruction(reader);
								endOffset = reader.Offset;
								continue;
							}
						}
						break;
					}
					else if (!char.IsWhiteSpace(ch))
					{
						break;
					}
				}

				while (reader.Offset > endOffset) 
				{
					reader.ReadReverse();
				}
			}

			return VBTokenId.XmlLiteral;
		
		}

		#region GetAllLexicalStateTransitions Method

		/// <summary>
		/// Gets an IEnumerable collection of ILexicalStateTransition objects indicating what lexical state transitions are available from the current state.
		/// </summary>
		/// <value>An IEnumerable collection of ILexicalStateTransition indicating what lexical state transitions are available from the current state.</value>
		/// <remarks>
		/// The returned enumerable collection represents the transitions that are possible, but do not necessarily have to appear within the source code or be handled when lexing.
		/// An intelligent outlining lexer may be able to use this information to intelligently outline source code during parsing.  Their may be cases where lexical state transtions
		/// do not appear in this list, but do appear in the source code.  This is often the case when a lexer does not know the exact state transition until it lexes it.
		/// </remarks>
		/// <seealso cref="ActiproSoftware.Text.Lexing.ILexicalStateTransition"/>
		public override IEnumerable<ILexicalStateTransition> GetAllLexicalStateTransitions() 
		{
			return lexicalStates.GetAllLexicalStateTransitions();
		}
		#endregion

		#region GetNextToken Method

		/// <summary>
		/// Returns the next token using the specified lexical state.
		/// </summary>
		/// <param name="reader">An ITextBufferReader.</param>
		/// <param name="lexicalState">An ILexicalState.</param>
		/// <returns>An ILexerResult.</returns>
		/// <exception cref="System.ArgumentNullException">The reader is a null reference (Nothing in Visual Basic).<br/>-or-<br/>The lexicalState is a null reference (Nothing in Visual Basic).</exception>
		public override MergableLexerResult GetNextToken(ITextBufferReader reader, ILexicalState lexicalState) 
		{

			if (reader == null)
				throw new ArgumentNullException("reader");
			if (lexicalState == null)
				throw new ArgumentNullException("lexicalState");

			int tokenId = -2;
			bool isLooseMatch = false;
			char ch = reader.Read();

			switch (lexicalState.Id) 
			{

				#region DocumentationComment Lexical State

				case VBLexicalStateId.DocumentationComment: 
				{
					switch (ch) 
					{
						// Leaving tokenId at -2 unreads the line terminator, so the documentation
						// comment scope end can claim it as the LineTerminator that closes the
						// state.
						case '\n': 
						{

							// Just read the line terminator
							break;
						}
						case '<': 
						{
							// A tag runs to its '>' and never past the end of the line.
							while ((!reader.IsAtEnd) && (reader.Peek() != '\n')) 
							{
								if (reader.Read() == '>')
									break;
							}
							tokenId = VBTokenId.XmlDocCommentTag;
							break;
						}
						default: 
						{
							while ((!reader.IsAtEnd) && (reader.Peek() != '<') & (reader.Peek() != '\n'))
							{
								reader.Read();
							}
							tokenId = VBTokenId.XmlDocCommentText;
							break;
						}
					}
					break;
				}
				#endregion

				#region PreprocessorDirective Lexical State

				case VBLexicalStateId.PreprocessorDirective: 
				{
					switch (ch) 
					{
						// Leaving tokenId at -2 unreads the line terminator, so the pre-processor
						// scope end can claim it and close the state.
						case '\n': 
						{
							// Just read the line terminator
							break;
						}
						case '\'': 
						{
							tokenId = ParseSingleLineComment(reader);
							break;
						}
						default: 
						{
							// A '_' followed only by whitespace carries the directive across the
							// next line terminator, and any later non-whitespace clears that. The
							// text stops before a '\'' comment, which becomes its own token.
							bool isError = false;
							while (!reader.IsAtEnd) 
							{
								if (reader.Peek() == '_')
								{
									isError = true;
								}
								else if (reader.Peek() == '\n')
								{
									if (!isError)
										break;
								}
								else if (reader.Peek() == '\'')
								{
									break;
								}
								else if (!char.IsWhiteSpace(reader.Peek()))
								{
									isError = false;
								}
								reader.Read();
							}

							tokenId = VBTokenId.PreprocessorDirective;

							break;
						}
					}
					break;
				}
				#endregion

				#region Default Lexical State

				case VBLexicalStateId.Default: 
				{
					if ((char.IsLetter(ch)) || (ch == '_'))
					{
						reader.ReadReverse();

						// Check for an XML attribute, whose initial operator is optional
						if (reader.PeekReverse() == '@') 
						{
							reader.Read();
							tokenId = ParseXmlAttribute(reader);
						}
						else 
						{
							reader.Read();
							tokenId = ParseIdentifier(reader, ch, false, ref isLooseMatch);
						}
					}
					else if ((ch != '\n') && (char.IsWhiteSpace(ch))) 
					{
						// Read all whitespace
						while ((reader.Peek() != '\n') && (char.IsWhiteSpace(reader.Peek()))) 
						{
							reader.Read();
						}
						// The run stops before '\n', so line terminators are always separate
						// tokens.
						tokenId = VBTokenId.Default;
					}
					else 
					{
						tokenId = -2;
						switch (ch) 
						{
							case '.': 
							{
								tokenId = VBTokenId.Dot;
								char chNext = reader.Peek();
								// ".5" is a number, while "..." and ".@" take their own ids. A '.'
								// ending a line followed by '@' on the next line is read as one
								// token, line terminator included.
								if (IsDecimalDigit(chNext)) 
								{
									tokenId = ParseNumber(reader, ch, false, false, false);
								}
								else if (chNext == '.') 
								{
									reader.Read();
									if (reader.Peek() == '.') 
									{
										reader.Read();
										tokenId = VBTokenId.TripleDot;
									}
									else 
									{
										reader.ReadReverse();
									}
								}
								else if (chNext == '@') 
								{
									reader.Read();
									tokenId = VBTokenId.DotAt;
								}
								else if (chNext == '\n') 
								{
									// Check for a potential line continuation .\r\n@
									reader.Read();
									if (reader.Peek() == '@') 
									{
										reader.Read();
										tokenId = VBTokenId.DotAt;
									}
									else
									{
										reader.ReadReverse();
									}
								}
								break;
							}
							case ',': 
							{
								tokenId = VBTokenId.Comma;
								break;
							}
							case '(': 
							{
								tokenId = VBTokenId.LeftParenthesis;
								break;
							}
							case ')': 
							{
								tokenId = VBTokenId.RightParenthesis;
								break;
							}
							case '\n': 
							{
								if (lexicalState.Id == VBLexicalStateId.Default) 
								{
									// Just read the line terminator
									tokenId = VBTokenId.LineTerminator;
								}
								break;
							}
							case '{': 
							{
								tokenId = VBTokenId.LeftCurlyBrace;
								break;
							}
							case '}': 
							{
								tokenId = VBTokenId.RightCurlyBrace;
								break;
							}
							case '"': 
							{
								tokenId = ParseStringLiteral(reader, false);
								break;
							}
							case '\'': 
							{
								tokenId = ParseSingleLineComment(reader);
								break;
							}
							case '=': 
							{

								tokenId = VBTokenId.Equality;
								break;
							}
							case '[': 
							{
								if ((char.IsLetter(reader.Peek())) || (reader.Peek() == '_')) 
								{
									tokenId = ParseIdentifier(reader, reader.Read(), true, ref isLooseMatch);
								}
								break;
							}
							case '&': 
							{
								tokenId = VBTokenId.Ampersand;
								switch(reader.Peek()) 
								{
									// "&B", "&H" and "&O" start a number only if a digit of that
									// base or '_' follows. Otherwise the letter is unread and '&'
									// stands alone.
									case 'B': 
									case 'b': 
									{
										reader.Read();
										char peekChar = reader.Peek();
										if ((peekChar == '_') || (IsBinaryDigit(peekChar))) 
										{
											tokenId = ParseNumber(reader, peekChar, false, false, true);
										}
										else 
										{
											reader.ReadReverse();
										}
										break;
									}
									case 'H': 
									case 'h': 
									{
										reader.Read();
										char peekChar = reader.Peek();
										if ((peekChar == '_') || (IsHexDigit(peekChar))) 
										{
											tokenId = ParseNumber(reader, peekChar, true, false, false);
										}
										else 
										{
											reader.ReadReverse();
										}
										break;
									}
									case 'O': 
									case 'o': 
									{
										reader.Read();
										char peekChar = reader.Peek();
										if ((peekChar == '_') || (IsOctalDigit(peekChar))) 
										{
											tokenId = ParseNumber(reader, peekChar, false, true, false);
										}
										else 
										{
											reader.ReadReverse();
										}
										break;
									}
									case '=': 
									{
										reader.Read();
										tokenId = VBTokenId.AmpersandAssign;
										break;
									}
								}
								break;
							}
							case '*': 
							{
								if (reader.Peek() == '=') 
								{
									reader.Read();
									tokenId = VBTokenId.MultiplyAssign;
								}
								else 
								{
									tokenId = VBTokenId.Multiply;
								}
								break;
							}
							case '+': 
							{
								if (reader.Peek() == '=') 
								{
									reader.Read();
									tokenId = VBTokenId.PlusAssign;
								}
								else 
								{
									tokenId = VBTokenId.Plus;
								}
								break;
							}
							case '-': 
							{
								if (reader.Peek() == '=') 
								{
									reader.Read();
									tokenId = VBTokenId.MinusAssign;
								}
								else 
								{
									tokenId = VBTokenId.Minus;
								}
								break;
							}
							case '/': 
							{
								if (reader.Peek() == '=') 
								{
									reader.Read();
									tokenId = VBTokenId.DivideAssign;
								}
								else 
								{
									tokenId = VBTokenId.Divide;
								}
								break;
							}
							case '\\': 
							{
								if (reader.Peek() == '=') 
								{
									reader.Read();
									tokenId = VBTokenId.DivideIntegerAssign;
								}
								else 
								{
									tokenId = VBTokenId.DivideInteger;
								}
								break;
							}
							case '^': 
							{
								if (reader.Peek() == '=') 
								{
									reader.Read();
									tokenId = VBTokenId.PowerAssign;
								}
								else 
								{
									tokenId = VBTokenId.Power;
								}
								break;
							}
							case '<': 
							{
								tokenId = VBTokenId.LessThan;
								switch (reader.Peek()) 
								{
									case '>': 
									{
										reader.Read();
										tokenId = VBTokenId.Inequality;
										break;
									}
									case '=': 
									{
										reader.Read();
										tokenId = VBTokenId.LessThanOrEqual;
										break;
									}
									case '<': 
									{
										reader.Read();
										char peekChar = reader.Peek();
										switch (peekChar) 
										{
											// In "<<%" the first '<' opens an element whose name
											// is an embedded expression. The second '<' is unread
											// for the literal parser.
											case '%': 
											{
												reader.ReadReverse();
												tokenId = ParseXmlLiteral(reader);
												break;
											}
											case '=': 
											{
												reader.Read();
												tokenId = VBTokenId.LeftShiftAssign;
												break;
											}
											default: 
											{
												tokenId = VBTokenId.LeftShift;
												break;
											}
										}
										break;
									}
									default: 
									{
										// The reader steps back to look at the character before
										// '<'. The Read below consumes '<' again, and if the text
										// is not a literal the token stays LessThan.
										reader.ReadReverse();
										// Check for an XML attribute, whose initial operator is optional
										if (reader.PeekReverse() == '@') 
										{
											reader.Read();
											tokenId = ParseXmlAttribute(reader);
										}
										else 
										{
											// Determine if the < is a delimiter or an operator
											char peekChar = reader.Read();
											if ((peekChar != 0) && (IsXmlLiteral(reader, true))) 
											{
												tokenId = ParseXmlLiteral(reader);
											}
										}
										break;
									}
								}
								break;
							}
							case '>': 
							{
								tokenId = VBTokenId.GreaterThan;
								switch (reader.Peek()) 
								{
									case '=': 
									{
										reader.Read();
										tokenId = VBTokenId.GreaterThanOrEqual;
										break;
									}
									case '>': 
									{
										reader.Read();
										if (reader.Peek() == '=') 
										{
											reader.Read();
											tokenId = VBTokenId.RightShiftAssign;
										}
										else 
										{
											tokenId = VBTokenId.RightShift;
										}
										break;
									}
								}
								break;
							}
							case '#': 
							{
								// '#' starts a date only before a digit or non-newline whitespace.
								// Otherwise it is no match.
								if ((char.IsNumber(reader.Peek())) || ((char.IsWhiteSpace(reader.Peek())) && (reader.Peek() != '\n')))
									tokenId = ParseDateLiteral(reader);
								break;
							}
							case ':': 
							{
								if (reader.Peek() == '=') 
								{
									reader.Read();
									tokenId = VBTokenId.ColonAssign;
								}
								else 
								{
									tokenId = VBTokenId.Colon;
								}
								break;
							}
							case '!': 
							{
								tokenId = VBTokenId.Exclamation;
								break;
							}
							case '?': 
							{
								tokenId = VBTokenId.QuestionMark;
								break;
							}
							case '$':
							{
								if (reader.Peek() == '"')
								{
									reader.Read();
									tokenId = ParseStringLiteral(reader, true);
								}
								break;
							}
							default: 
							{
								if (IsDecimalDigit(ch)) 
								{
									tokenId = ParseNumber(reader, ch, false, false, false);
								}
								break;
							}
						}
					}
					break;
				}
				#endregion

				#region ImportsXmlNamespaceClause Lexical State

				case VBLexicalStateId.ImportsXmlNamespaceClause: 
				{
					switch (ch) 
					{
						// Leaving tokenId at -2 unreads the line terminator so a scope end match
						// can take it.
						case '\n': 
						{
							// Just read the line terminator
							break;
						}
						case '=': 
						{
							tokenId = VBTokenId.Equality;
							break;
						}
						case '\'': 
						{
							tokenId = ParseSingleQuoteXmlNamespaceValue(reader);
							break;
						}
						case '"': 
						{
							tokenId = ParseDoubleQuoteXmlNamespaceValue(reader);
							break;
						}
						default: 
						{

							// Names may contain letters, digits, '_', ':' and '-'.
							if (char.IsLetter(ch) || (ch == '_') || (ch == ':')) 
							{
								while (!reader.IsAtEnd) 
								{
									if ((!char.IsLetterOrDigit(reader.Peek())) && (reader.Peek() != '_') && (reader.Peek() != ':') && (reader.Peek() != '-'))
										break;
									reader.Read();
								}
								tokenId = VBTokenId.Identifier;
							}
							else if (ch == '-') 
							{
								while (!reader.IsAtEnd) 
								{
									if ((!char.IsLetterOrDigit(reader.Peek())) && (reader.Peek() != '_') && (reader.Peek() != ':') && (reader.Peek() != '-'))
										break;
									reader.Read();
								}
								tokenId = VBTokenId.Identifier;
							}
							else if (char.IsWhiteSpace(ch)) 
							{

								// Read all whitespace
								while ((reader.Peek() != '\n') && (char.IsWhiteSpace(reader.Peek()))) 
								{
									reader.Read();
								}
								tokenId = VBTokenId.Default;

							}
							break;
						}
					}
					break;
				}
				#endregion
			}

			// Check for a valid token
			if (tokenId != -2) 
			{

				return new MergableLexerResult(
					(isLooseMatch ? MatchType.LooseMatch : MatchType.ExactMatch), 
					new LexicalStateTokenData(lexicalState, tokenId));

			}

			// With no token, the one character read is unread so other matches can try it.
			reader.ReadReverse();
			return MergableLexerResult.NoMatch;
		}

		#endregion

		#region IsKeyword Method

		/// <summary>
		/// Determines whether an identifier is a keyword in the current language.
		/// </summary>
		/// <param name="identifier">The identifier to check.</param>
		/// <returns>
		/// <c>True</c> if the identifier is a keyword; otherwise, <c>false</c>.
		/// </returns>
		public bool IsKeyword(string identifier) 
		{

			// Check for a null reference
			if (string.IsNullOrEmpty(identifier))
				return false;

			// Check for a keyword
			int keywordId;
			// Only ids from FirstKeyword through LastKeyword count, so keyword-classified ids outside that
			// range give false. Case is ignored.
			if ((keywordsCaseInsensitive.TryGetValue(identifier.ToUpperInvariant(), out keywordId)) && (keywordId >= VBTokenId.FirstKeyword) && (keywordId <= VBTokenId.LastKeyword)) 
			{
				return true;
			}

			// Not found
			return false;

		}
		#endregion

		#region LexicalStates Property

		/// <summary>
		/// Gets the child lexical states of this lexer.
		/// </summary>
		/// <value>An ILexicalStateCollection.</value>
		public ILexicalStateCollection LexicalStates 
		{
			get {
				return lexicalStates;
			}
		}
		#endregion
	}

}
