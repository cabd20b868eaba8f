/*
 * Supplies the callbacks that the Visual Basic grammar runs while parsing, all working through the
 * shared IParserState. The static helpers run after a declaration is matched: they fill in default
 * access and Static modifiers, and move documentation comments from the VBTokenReader onto the new
 * node. The ErrorBlock methods handle recovery by skipping ahead to a closing keyword pair or to
 * one of the named non-terminals, then returning Continue so parsing resumes. The Validate methods
 * read either the newest AST match or the current token and report parse errors without changing
 * the tree. Most helpers read only the last entry of AstNodeBuilder.Matches, so each must run
 * right after the node it inspects is built.
 */
using System;
using System.Linq;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Lexing;
using ActiproSoftware.Text.Parsing;
using ActiproSoftware.Text.Parsing.Implementation;
using ActiproSoftware.Text.Parsing.LLParser;
using ActiproSoftware.Text.Parsing.LLParser.Implementation;
using ActiproSoftware.Products.Text.LLParser;
namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.VB.Implementation
{
    using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast;
    using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation;
    using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Implementation;

    /// <summary>
    /// Represents the Visual Basic language grammar.
    /// </summary>
    public partial class VBGrammar : DotNetGrammarBase
    {
		// Static Methods
		private static void ApplyDefaultAccessModifiers(IParserState state)
		{
			ApplyDefaultAccessModifiersCore(state, null, false);
		}
		/// <summary>
		/// The declaring kind is null only for the top-level path. A type with no access bits gets
		/// Public when it has a declaring kind and Assembly when it does not. Example: a field "Dim
		/// x" in a class becomes Private, the same field in a Structure becomes Public, and a Sub
		/// in a module becomes Static and Public.
		/// </summary>
		private static void ApplyDefaultAccessModifiersCore(IParserState state, TypeDeclarationKind? declaringTypeKind, bool declaringTypeIsModule)
		{
			// Only the newest match is examined, so calling this after a later node has been
			// matched would change the wrong declaration.
			IAstNodeMatch lastAstNodeMatch = state.AstNodeBuilder.Matches.LastOrDefault();
			if ((lastAstNodeMatch != null) && (lastAstNodeMatch.Node != null))
			{
				TypeDeclaration typeDeclaration = lastAstNodeMatch.Node as TypeDeclaration;
				if (typeDeclaration != null)
				{
					// Any access bit already present, from an explicit keyword, leaves the
					// declaration as written.
					if ((typeDeclaration.Modifiers & Modifiers.AccessMask) == 0)
					{
						if (declaringTypeKind != null)
							typeDeclaration.Modifiers |= Modifiers.Public;
						else
							typeDeclaration.Modifiers |= Modifiers.Assembly;
					}
				}
				else
				{
					TypeMemberDeclaration typeMemberDeclaration = lastAstNodeMatch.Node as TypeMemberDeclaration;
					if (typeMemberDeclaration != null)
					{
						if (typeMemberDeclaration.Kind == TypeMemberDeclarationKind.Field)
						{
							// A static field returns early and keeps whatever access it had, even
							// none.
							if ((typeMemberDeclaration.Modifiers & Modifiers.Static) == Modifiers.Static)
								return;
						}
						else
						{
							if (typeMemberDeclaration.Kind == TypeMemberDeclarationKind.EnumerationMember)
								return;
							// Non-field members of a module are made Static before the access
							// check; fields never receive Static here.
							if (declaringTypeIsModule)
								typeMemberDeclaration.Modifiers |= Modifiers.Static;
						}

						if ((typeMemberDeclaration.Modifiers & Modifiers.AccessMask) == 0)
						{
							if (typeMemberDeclaration.Kind == TypeMemberDeclarationKind.Field)
							{
								// Fields become Private with no declaring kind or any kind other
								// than Structure; only Structure fields fall through to Public.
								if ((declaringTypeKind == null) || (declaringTypeKind.Value != TypeDeclarationKind.Structure))
								{
									typeMemberDeclaration.Modifiers |= Modifiers.Private;
									return;
								}
							}

							typeMemberDeclaration.Modifiers |= Modifiers.Public;
						}
					}
				}
			}
		}
		private static void ApplyDefaultAccessModifiersInClass(IParserState state)
		{
			ApplyDefaultAccessModifiersCore(state, TypeDeclarationKind.Class, false);
		}
		private static void ApplyDefaultAccessModifiersInInterface(IParserState state)
		{
			ApplyDefaultAccessModifiersCore(state, TypeDeclarationKind.Interface, false);
		}
		/// <summary>
		/// Modules pass Class as the declaring kind and set the module flag, so module fields
		/// default to Private while other members become Static and Public.
		/// </summary>
		private static void ApplyDefaultAccessModifiersInModule(IParserState state)
		{
			ApplyDefaultAccessModifiersCore(state, TypeDeclarationKind.Class, true);
		}
		private static void ApplyDefaultAccessModifiersInStructure(IParserState state)
		{
			ApplyDefaultAccessModifiersCore(state, TypeDeclarationKind.Structure, false);
		}
		/// <summary>
		/// Asks the reader to reap its pending documentation comment; this does nothing when the
		/// token reader is not a VBTokenReader.
		/// </summary>
		private static void DumpPendingDocumentationComment(IParserState state)
		{
			VBTokenReader reader = (state.TokenReader as VBTokenReader);
			if (reader != null)
				reader.ReapDocumentationComment();
		}

		// Methods
		private IParserErrorResult ErrorBlock(IParserState state)
		{
			// No terminator tokens are given, so recovery looks only for the Statement
			// non-terminal; returning Continue lets the parser resume after skipping.
			AdvanceToNonTerminals(state, null, null, true, new string[] { "Statement" });
			return ParserErrorResults.Continue;
		}
		private IParserErrorResult ErrorBlockDo(IParserState state)
		{
			// Do blocks pass Loop as the only terminator id, with the second id null, unlike the
			// End-pair blocks below.
			AdvanceToNonTerminals(state, VBTokenId.IntLoop, null, true, new string[] { "Statement" });
			return ParserErrorResults.Continue;
		}
		private IParserErrorResult ErrorBlockClass(IParserState state)
		{
			// Class bodies stop at the End Class pair and resume at ClassMemberDeclaration,
			// passing false for the flag that statement blocks pass as true.
			AdvanceToNonTerminals(state, VBTokenId.IntEnd, VBTokenId.IntClass, false, new string[] { "ClassMemberDeclaration" });
			return ParserErrorResults.Continue;
		}
		private IParserErrorResult ErrorBlockFor(IParserState state)
		{
			AdvanceToNonTerminals(state, VBTokenId.IntNext, null, true, new string[] { "Statement" });
			return ParserErrorResults.Continue;
		}
		private IParserErrorResult ErrorBlockFunction(IParserState state)
		{
			AdvanceToNonTerminals(state, VBTokenId.IntEnd, VBTokenId.IntFunction, true, new string[] { "Statement" });
			return ParserErrorResults.Continue;
		}
		private IParserErrorResult ErrorBlockGet(IParserState state)
		{
			AdvanceToNonTerminals(state, VBTokenId.IntEnd, VBTokenId.IntGet, true, new string[] { "Statement" });
			return ParserErrorResults.Continue;
		}
		private IParserErrorResult ErrorBlockIf(IParserState state)
		{
			// If blocks also accept ElseIfStatement as a resume point, so an error inside one
			// branch does not swallow the following ElseIf.
			AdvanceToNonTerminals(state, VBTokenId.IntEnd, VBTokenId.IntIf, true, new string[] { "Statement", "ElseIfStatement" });
			return ParserErrorResults.Continue;
		}
		private IParserErrorResult ErrorBlockModule(IParserState state)
		{
			AdvanceToNonTerminals(state, VBTokenId.IntEnd, VBTokenId.IntModule, false, new string[] { "ModuleMemberDeclaration" });
			return ParserErrorResults.Continue;
		}
		private IParserErrorResult ErrorBlockProperty(IParserState state)
		{
			AdvanceToNonTerminals(state, VBTokenId.IntEnd, VBTokenId.IntProperty, false, new string[] { "PropertyAccessorDeclaration" });
			return ParserErrorResults.Continue;
		}
		private IParserErrorResult ErrorBlockSelect(IParserState state)
		{
			// Select blocks also resume at CaseStatement, so the next Case is kept after an error.
			AdvanceToNonTerminals(state, VBTokenId.IntEnd, VBTokenId.IntSelect, true, new string[] { "Statement", "CaseStatement" });
			return ParserErrorResults.Continue;
		}
		private IParserErrorResult ErrorBlockSet(IParserState state)
		{
			AdvanceToNonTerminals(state, VBTokenId.IntEnd, VBTokenId.IntSet, true, new string[] { "Statement" });
			return ParserErrorResults.Continue;
		}
		private IParserErrorResult ErrorBlockSub(IParserState state)
		{
			AdvanceToNonTerminals(state, VBTokenId.IntEnd, VBTokenId.IntSub, true, new string[] { "Statement" });
			return ParserErrorResults.Continue;
		}
		private IParserErrorResult ErrorBlockTry(IParserState state)
		{
			// Try blocks list Catch and Finally statements as resume points besides Statement.
			AdvanceToNonTerminals(state, VBTokenId.IntEnd, VBTokenId.IntTry, true, new string[] { "Statement", "CatchStatement", "FinallyStatement" });
			return ParserErrorResults.Continue;
		}
		private IParserErrorResult ErrorBlockWhile(IParserState state)
		{
			AdvanceToNonTerminals(state, VBTokenId.IntEnd, VBTokenId.IntWhile, true, new string[] { "Statement" });
			return ParserErrorResults.Continue;
		}
		private IParserErrorResult ErrorBlockWith(IParserState state)
		{
			AdvanceToNonTerminals(state, VBTokenId.IntEnd, VBTokenId.IntWith, true, new string[] { "Statement" });
			return ParserErrorResults.Continue;
		}
		private IParserErrorResult ErrorCompilationUnit(IParserState state)
		{
			// The compilation unit has no terminator, so skipping stops at the first top-level
			// construct of any listed kind.
			AdvanceToNonTerminals(state, null, null, false, new string[] { "OptionStatement", "ImportsStatements", "AttributeStatement", "NamespaceDeclaration", "TypeDeclaration" });
			return ParserErrorResults.Continue;
		}
		/// <summary>
		/// Pops the reader's pending comment and attaches it to the newest matched node when that
		/// node's Id is in one of two id groups. For any other id, or when the cast fails, the
		/// popped comment is discarded.
		/// </summary>
		private static void PopPendingDocumentationComment(IParserState state)
		{
			DotNet.Ast.Implementation.DocumentationComment documentationComment = null;
			VBTokenReader reader = (state.TokenReader as VBTokenReader);
			if (reader != null)
				documentationComment = reader.PopDocumentationComment();

			// The Trim check rejects whitespace-only text, so a comment such as "   " is never
			// attached.
			if ((documentationComment != null) && (!string.IsNullOrEmpty(documentationComment.Text)) && (!string.IsNullOrEmpty(documentationComment.Text.Trim())))
			{
				IAstNodeMatch lastAstNodeMatch = state.AstNodeBuilder.Matches.LastOrDefault();
				if ((lastAstNodeMatch != null) && (lastAstNodeMatch.Node != null))
				{
					// The first id group is cast to TypeDeclaration and the second to
					// TypeMemberDeclaration; the null checks after the casts keep a mismatched
					// node unchanged.
					switch (lastAstNodeMatch.Node.Id)
					{
						case 10022:
						case 10032:
						case 10042:
						case 10064:
						case 10116:
							{
								DotNet.Ast.Implementation.TypeDeclaration typeDeclaration = (lastAstNodeMatch.Node as DotNet.Ast.Implementation.TypeDeclaration);
								if (typeDeclaration != null)
									typeDeclaration.DocumentationComment = documentationComment;
								break;
							}
						case 10028:
						case 10043:
						case 10045:
						case 10051:
						case 10052:
						case 10079:
						case 10085:
						case 10094:
							{
								DotNet.Ast.Implementation.TypeMemberDeclaration typeMemberDeclaration = (lastAstNodeMatch.Node as DotNet.Ast.Implementation.TypeMemberDeclaration);
								if (typeMemberDeclaration != null)
									typeMemberDeclaration.DocumentationComment = documentationComment;
								break;
							}
					}
				}
			}
		}
		/// <summary>
		/// Counterpart of the pop above; it also does nothing for readers that are not a
		/// VBTokenReader.
		/// </summary>
		private static void PushPendingDocumentationComment(IParserState state)
		{
			VBTokenReader reader = (state.TokenReader as VBTokenReader);
			if (reader != null)
				reader.PushDocumentationComment();
		}
		/// <summary>
		/// Runs only when the newest node's Value is "AttributeArguments". After a named argument
		/// has been seen, the first unnamed argument with children is reported and the loop breaks,
		/// so each list gets at most one error. Example: (Name:=1, 2) reports on the 2.
		/// </summary>
		private void ValidateAttributeArgumentOrder(IParserState state)
		{
			IAstNodeMatch lastAstNodeMatch = state.AstNodeBuilder.Matches.LastOrDefault();
			if ((lastAstNodeMatch != null) && (lastAstNodeMatch.Node != null))
			{
				if ((lastAstNodeMatch.Node.HasChildren) && (lastAstNodeMatch.Node.Value == "AttributeArguments"))
				{
					bool foundNamedArgument = false;
					foreach (IAstNode argNode in lastAstNodeMatch.Node.Children)
					{
						AttributeArgument argument = (argNode as AttributeArgument);
						if (argument != null)
						{
							if (!string.IsNullOrEmpty(argument.Name))
							{
								foundNamedArgument = true;
							}
							else if (foundNamedArgument)
							{
								if (argNode.HasChildren)
								{
									// Report as an error
									TextPosition startPosition = state.TokenReader.OffsetToPosition(argNode.StartOffset.Value);
									// The default range is one character at the start of the
									// argument.
									TextPositionRange errorRange = new TextPositionRange(startPosition.Line, startPosition.Character, startPosition.Line, startPosition.Character + 1);

									// With exactly two children, the range is widened to the
									// second child's text length, starting at that child's offset.
									if (argNode.Children.Count == 2)
									{
										// Try to color the name and equals sign (':=' is one token so try to catch the error ':')
										IAstNode nameNode = argNode.Children[1];
										if (nameNode.Value != null)
										{
											startPosition = state.TokenReader.OffsetToPosition(nameNode.StartOffset.Value);
											errorRange = new TextPositionRange(startPosition.Line, startPosition.Character, startPosition.Line, startPosition.Character + nameNode.Value.Length);
										}
									}

									state.ReportError(new ParseError(ParseErrorLevel.Error, ResourceAdapter.GetString(ResourceAdapterKey.VBParseErrorAttributeArgumentOrder), errorRange));
									break;
								}
							}
						}
					}
				}
			}
		}
		private void ValidateCharsetModifier(IParserState state)
		{
			IAstNodeMatch lastAstNodeMatch = state.AstNodeBuilder.Matches.LastOrDefault();
			if ((lastAstNodeMatch != null) && (lastAstNodeMatch.Node != null) && (lastAstNodeMatch.Node.Value != null))
			{
				// The comparison is upper-cased with the invariant culture, so "unicode" or "Ansi"
				// passes; the error is placed on the current token rather than on the node.
				string upperCaseValue = lastAstNodeMatch.Node.Value.ToUpperInvariant();
				if ((upperCaseValue != "ANSI") &&
					(upperCaseValue != "AUTO") &&
					(upperCaseValue != "UNICODE"))
				{
					state.ReportError(ParseErrorLevel.Error, ResourceAdapter.GetString(ResourceAdapterKey.VBParseErrorCharSetInvalid), state.TokenReader.Token);
				}
			}
		}
		/// <summary>
		/// Walks the compilation unit's children in order with three flags. Each later construct
		/// also sets the flags of the earlier ones, so a node is reported only when something that
		/// must follow it has already appeared. Example: Imports, then an attribute, then Imports
		/// flags the second Imports.
		/// </summary>
		private void ValidateCompilationUnitContentOrder(IParserState state)
		{
			IAstNodeMatchCollection matches = state.AstNodeBuilder.Matches;
			if (matches.Count > 0)
			{
				IAstNode compilationUnit = matches[matches.Count - 1].Node;
				if (compilationUnit.HasChildren)
				{
					bool foundImportsStatement = false;
					bool foundAttributeStatement = false;
					bool foundTypeDeclaration = false;
					for (int i = 0; i < compilationUnit.Children.Count; i++)
					{
						IAstNode node = compilationUnit.Children[i];
						// Children without a start offset are skipped and neither set flags nor
						// report errors.
						if (node.StartOffset != null)
						{
							switch (node.Id)
							{
								// This id is reported with the Option-order message once any node
								// that sets the imports flag has been seen; the error spans the
								// length of "Option" from the node start.
								case 10024:
									if (foundImportsStatement)
									{
										// Report as an error
										TextPosition startPosition = state.TokenReader.OffsetToPosition(node.StartOffset.Value);
										TextPositionRange errorRange = new TextPositionRange(startPosition.Line, startPosition.Character, startPosition.Line, startPosition.Character + "Option".Length);
										state.ReportError(new ParseError(ParseErrorLevel.Error, ResourceAdapter.GetString(ResourceAdapterKey.VBParseErrorOptionStatementOrder), errorRange));
									}
									break;
								// This id sets the imports flag and is reported with the
								// Imports-order message if an attribute-flagging node came
								// earlier.
								case 10143:
									foundImportsStatement = true;
									if (foundAttributeStatement)
									{
										// Report as an error
										TextPosition startPosition = state.TokenReader.OffsetToPosition(node.StartOffset.Value);
										TextPositionRange errorRange = new TextPositionRange(startPosition.Line, startPosition.Character, startPosition.Line, startPosition.Character + "Imports".Length);
										state.ReportError(new ParseError(ParseErrorLevel.Error, ResourceAdapter.GetString(ResourceAdapterKey.VBParseErrorImportsStatementOrder), errorRange));
									}
									break;
								// This id sets both earlier flags and is reported with the
								// global-attribute message after any type declaration; only the
								// one-character "<" width is marked.
								case 10012:
									foundImportsStatement = true;
									foundAttributeStatement = true;
									if (foundTypeDeclaration)
									{
										// Report as an error
										TextPosition startPosition = state.TokenReader.OffsetToPosition(node.StartOffset.Value);
										TextPositionRange errorRange = new TextPositionRange(startPosition.Line, startPosition.Character, startPosition.Line, startPosition.Character + "<".Length);
										state.ReportError(new ParseError(ParseErrorLevel.Error, ResourceAdapter.GetString(ResourceAdapterKey.VBParseErrorGlobalAttributeOrder), errorRange));
									}
									break;
								// These ids set all three flags, so any later node of the three
								// checked kinds is reported.
								case 10022:
								case 10032:
								case 10042:
								case 10064:
								case 10082:
								case 10116:
									foundImportsStatement = true;
									foundAttributeStatement = true;
									foundTypeDeclaration = true;
									break;
							}
						}
					}
				}
			}
		}
		private void ValidateInterfaceMemberSpecifier(IParserState state)
		{
			IAstNodeMatch lastAstNodeMatch = state.AstNodeBuilder.Matches.LastOrDefault();
			if (lastAstNodeMatch != null)
			{
				DotNet.Ast.Implementation.QualifiedName name = lastAstNodeMatch.Node as DotNet.Ast.Implementation.QualifiedName;
				if ((name != null) && (name.HasIdentifiers))
				{
					// The name is reported when it has no member part after the interface name, or when
					// its last identifier carries type arguments.
					if ((name.Identifiers.Count < 2) ||
						(name.Identifiers.Last().HasTypeArguments))
					{
						// The error is attached to the whole name node, with a message that the
						// interface member specifier was expected.
						ReportError(state, ParseErrorLevel.Error, SR.GetString(SRName.VSExpectedToken, ResourceAdapter.GetString(ResourceAdapterKey.VBInterfaceMemberSpecifierErrorAlias)), name);
					}
				}
			}
		}
		private void ValidateOptionNameAndValue(IParserState state)
		{
			if (state.TokenReader.Token != null)
			{
				// The option name comes from the current token and its value from the look-ahead
				// token, both upper-cased. Example: "Option Strict Maybe" reports an invalid value
				// on the Strict token.
				string tokenText = state.TokenReader.GetTokenText(state.TokenReader.Token).ToUpperInvariant();
				switch (tokenText)
				{
					case "EXPLICIT":
						string valueText = state.TokenReader.GetTokenText(state.TokenReader.LookAheadToken).ToUpperInvariant();
						if ((valueText != "OFF") && (valueText != "ON"))
							state.ReportError(ParseErrorLevel.Error, ResourceAdapter.GetString(ResourceAdapterKey.VBParseErrorOptionValueInvalid, "Explicit", "On", "Off"), state.TokenReader.Token);
						break;
					case "INFER":
						valueText = state.TokenReader.GetTokenText(state.TokenReader.LookAheadToken).ToUpperInvariant();
						if ((valueText != "OFF") && (valueText != "ON"))
							state.ReportError(ParseErrorLevel.Error, ResourceAdapter.GetString(ResourceAdapterKey.VBParseErrorOptionValueInvalid, "Infer", "On", "Off"), state.TokenReader.Token);
						break;
					case "STRICT":
						valueText = state.TokenReader.GetTokenText(state.TokenReader.LookAheadToken).ToUpperInvariant();
						if ((valueText != "OFF") && (valueText != "ON"))
							state.ReportError(ParseErrorLevel.Error, ResourceAdapter.GetString(ResourceAdapterKey.VBParseErrorOptionValueInvalid, "Strict", "On", "Off"), state.TokenReader.Token);
						break;
					case "COMPARE":
						valueText = state.TokenReader.GetTokenText(state.TokenReader.LookAheadToken).ToUpperInvariant();
						// Compare is the one option whose valid values are Binary and Text instead
						// of On and Off.
						if ((valueText != "BINARY") && (valueText != "TEXT"))
							state.ReportError(ParseErrorLevel.Error, ResourceAdapter.GetString(ResourceAdapterKey.VBParseErrorOptionValueInvalid, "Compare", "Binary", "Text"), state.TokenReader.Token);
						break;
					default:
						// Any name other than the four handled above reports an invalid option
						// name on the current token.
						state.ReportError(ParseErrorLevel.Error, ResourceAdapter.GetString(ResourceAdapterKey.VBParseErrorOptionNameInvalid), state.TokenReader.Token);
						break;
				}
			}
		}
		private void ValidateString(IParserState state)
		{
			IToken token = state.TokenReader.Token;
			if (token != null)
			{
				if ((token.Id == VBTokenId.StringDoubleQuoted) || (token.Id == VBTokenId.InterpolatedStringDoubleQuoted))
				{
					// A StringDoubleQuoted token no longer than 1 character, or an
					// InterpolatedStringDoubleQuoted one no longer than 2, is treated as having no
					// closing quote without looking at its text.
					bool isMissingQuote = (token.Length <= (token.Id == VBTokenId.StringDoubleQuoted ? 1 : 2));
					if (!isMissingQuote)
					{
						IToken lookAheadToken = state.TokenReader.LookAheadToken;
						// Longer tokens are checked only when the next token ends on a different
						// line or has id -1; otherwise the string is treated as closed.
						if ((lookAheadToken != null) && ((token.EndPosition.Line != lookAheadToken.EndPosition.Line) || (lookAheadToken.Id == -1)))
						{
							string text = state.TokenReader.GetTokenText(token);
							// The string counts as closed only when its last character is a double
							// quote.
							isMissingQuote = (text[text.Length - 1] != '"');
						}
					}
					if (isMissingQuote)
					{
						TextPosition position = token.EndPosition;
						// The error covers one character at the token's end position, with a
						// message that a double quote was expected.
						state.ReportError(new ParseError(ParseErrorLevel.Error, SR.GetString(SRName.VSExpectedToken, @""""), new TextPositionRange(position.Line, position.Character, position.Line, position.Character + 1)));
					}
				}
			}
		}
    }
}
