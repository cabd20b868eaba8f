/*
 * Builds a DotNetContext describing what sits at a caret offset in Visual Basic source, by walking
 * the lexed tokens of a text snapshot backward and forward instead of a parse tree. CreateContext
 * opens one reader at the offset and, for ContainingInvocation, first walks back to the enclosing
 * argument list; UpdateTargetExpression then picks the token under the caret, widens it to the
 * whole owning expression and parses that text into an Expression; UpdateLocation finally
 * classifies the position from the token the reader was left on, or from the containing AST node.
 * Every helper moves the same reader, so each step starts where the previous one stopped it. The
 * scanners stop after a fixed budget of tokens or characters and treat that as failure.
 */
using System;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Implementation;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Lexing;
using ActiproSoftware.Text.Utility;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.VB.Implementation;

#nullable disable
public class VBContextFactory : DotNetContextFactoryBase
{
  /// <summary>
  /// Budget for the argument-list scanners, counted in significant tokens; going past it makes the
  /// scan return false.
  /// </summary>
  private const int MaxArgumentListTokensToScan = 200;
  /// <summary>
  /// Budget for FindContainingInvocation, counted in characters between the caret and the reader,
  /// not in tokens, and applied only while no argument index has been found yet.
  /// </summary>
  private const int MaxInvocationOffsetsToScan = 500;

  /// <summary>
  /// Resolves a keyword through VBHelper and keeps only the last dotted segment, rebuilt under
  /// Global.System; a resolved name such as "System.Int32" has its last dot at index 6, so "Int32"
  /// becomes Global.System.Int32. Returns null when the keyword does not resolve or the resolved
  /// name has no dot.
  /// </summary>
  private static Expression CreateNativeTypeExpression(string keyword)
  {
    string keywordTypeName = VBHelper.GetResolvedNativeType(keyword);
    if (keywordTypeName != null)
    {
      int index = keywordTypeName.LastIndexOf('.');
      if (index != -1)
      {
        MemberAccess targetExpression = new MemberAccess();

        // The Global qualifier makes the System access start at the root namespace rather than at
        // whatever System the surrounding imports could bind.
        targetExpression.TargetExpression = new MemberAccess() {
          Kind = MemberAccessKind.Global, Name = new SimpleName("System")
        };
        targetExpression.Name = new SimpleName(keywordTypeName.Substring(index + 1));

        return targetExpression;
      }
    }
    return null;
  }

  /// <summary>
  /// Walks backward from the caret to the "(" of the argument list that holds it, counting commas
  /// into ArgumentIndex on the way; nested (), {} and XML embedded groups before the caret are
  /// jumped over whole. Returns true only when the token before that "(" names something callable;
  /// a disallowed token, a second keyword, an unmatched closer, the budget or the snapshot start
  /// all give false.
  /// </summary>
  private static bool FindContainingInvocation(DotNetContext context, ITextSnapshotReader reader)
  {
    // Kept so the distance check below can measure how far the reader has moved back from the
    // caret.
    int startOffset = reader.Offset;
    IToken token = reader.ReadTokenReverse();
    int keywordCount = 0;
    for (; token != null; token = reader.ReadTokenReverse())
    {
      // Once a comma or "(" has set ArgumentIndex the budget no longer applies; a caret 600
      // characters past the "(" with no comma in between fails here.
      if (!context.ArgumentIndex.HasValue && startOffset - reader.Offset > MaxInvocationOffsetsToScan)
        return false;
      switch (token.Id)
      {
        case VBTokenId.OpenParenthesis:
          // The argument list begins just after the "(", so its end offset is recorded rather than
          // its start.
          context.ArgumentListSnapshotOffset = new TextSnapshotOffset?(new TextSnapshotOffset(reader.Snapshot, token.EndOffset));
          // No comma was seen between the caret and the "(", so the caret is in the first
          // argument, which starts where the list starts.
          if (!context.ArgumentIndex.HasValue)
          {
            context.ArgumentIndex = new int?(0);
            context.ArgumentSnapshotOffset = context.ArgumentListSnapshotOffset;
          }
          // Steps to what precedes the "(" to decide whether it is being invoked.
          reader.GoToPreviousToken(t => VBContextFactory.IsSignificantToken(t));
          token = reader.Token;
          // For a chained call such as f(1)(caret) the token before "(" is ")", so the earlier
          // list is skipped and the reader lands on the token before its "(".
          if (token != null && token.Id == VBTokenId.CloseParenthesis)
          {
            if (!VBContextFactory.ScanBackwardOverArgumentList(reader, true))
              return false;
            token = reader.Token;
          }
          // Success requires the invoked token to be a string, an identifier, a native type
          // keyword or token id 11142.
          return token != null && (token.Id == VBTokenId.StringDoubleQuoted || token.Id == VBTokenId.InterpolatedStringDoubleQuoted || token.Id == VBTokenId.Identifier || token.Id == 11142 || VBHelper.IsNativeType(token.Id));
        case VBTokenId.CloseParenthesis:
          // A ")" seen going backward closes a group that ends before the caret, so the whole
          // group is skipped and its commas are not counted.
          if (!reader.GoToPreviousMatchingTokenById(VBTokenId.CloseParenthesis, VBTokenId.OpenParenthesis))
            return false;
          break;
        case VBTokenId.CloseCurlyBrace:
          if (!reader.GoToPreviousMatchingTokenById(VBTokenId.CloseCurlyBrace, VBTokenId.OpenCurlyBrace))
            return false;
          break;
        case VBTokenId.XmlEmbeddedExpressionEndDelimiter:
          if (!reader.GoToPreviousMatchingTokenById(VBTokenId.XmlEmbeddedExpressionEndDelimiter, VBTokenId.XmlEmbeddedExpressionStartDelimiter))
            return false;
          break;
        // The first comma met is the one nearest the caret, so it sets index 1 and marks the
        // argument start after it; each further comma adds one. For f(a, b, caret) the scan meets
        // two commas, giving index 2.
        case VBTokenId.Comma:
          if (context.ArgumentIndex.HasValue)
          {
            context.ArgumentIndex = context.ArgumentIndex + 1;
            break;
          }
          context.ArgumentIndex = new int?(1);
          context.ArgumentSnapshotOffset = new TextSnapshotOffset?(new TextSnapshotOffset(reader.Snapshot, token.EndOffset));
          break;
        default:
          // IsTokenAllowedInInvocation is a deny list, so any token not listed there keeps the
          // scan going.
          if (VBContextFactory.IsTokenAllowedInInvocation(token.Id))
            break;
          // The increment runs only for keyword tokens, so one keyword is tolerated inside the
          // scanned stretch and a second one stops the search.
          if (VBTokenId.IsKeywordClassificationType(token.Id) && ++keywordCount <= 1)
            break;
          return false;
      }
    }
    // Reaching the start of the snapshot without finding the "(" means there is no containing
    // invocation.
    return false;
  }

  /// <summary>
  /// Looks back from the reader's token for a member-access dot and returns the token where the
  /// owner of that dot starts, with endOffset set to where the owner ends; null means no dot
  /// precedes. When the dot has no explicit owner, because a delimiter, an operator or one of the
  /// listed ids comes before it, the dot itself is returned and the caller anchors the target at
  /// it.
  /// </summary>
  private static IToken FindOwnerToken(
    DotNetContext context,
    ITextSnapshotReader reader,
    out int endOffset)
  {
    // If no dot is found, endOffset stays at the reader's starting offset.
    endOffset = reader.Offset;
    reader.GoToPreviousToken(t => VBContextFactory.IsSignificantToken(t));
    IToken token = reader.Token;
    // One token with id 11001 directly before the caret is skipped when looking for the dot.
    if (token != null && token.Id == 11001)
    {
      reader.GoToPreviousToken(t => VBContextFactory.IsSignificantToken(t));
      token = reader.Token;
    }
    if (token == null || token.Id != VBTokenId.Dot)
      return null;
    IToken ownerToken = token;
    // The owner expression ends where the dot begins, so that is the end reported to the caller.
    endOffset = token.StartOffset;
    reader.GoToPreviousToken(t => VBContextFactory.IsSignificantToken(t));
    token = reader.Token;
    if (token != null)
    {
      switch (token.Id)
      {
        case VBTokenId.OpenParenthesis:
        case VBTokenId.OpenCurlyBrace:
        case VBTokenId.XmlEmbeddedExpressionStartDelimiter:
        case VBTokenId.Comma:
        case 11011:
        case 11066:
        case 11067:
        case 11074:
        case 11104:
        case 11108:
        case 11128:
        case 11154:
        case 11164:
        case 11165:
        case 11205:
        case 11211:
        case 11216:
          return ownerToken;
        case 11001:
          // Token id 11001 before the dot yields the dot as owner unless it is itself preceded by
          // id 11002, in which case there is no owner at all.
          return reader.PeekTokenReverse()?.Id == 11002 ? null : ownerToken;
        case VBTokenId.QuestionMark:
          // For "?." the owner ends before the question mark, and the sibling kind is switched to
          // its null-conditional form so later steps know the access is conditional.
          endOffset = token.StartOffset;
          reader.GoToPreviousToken(t => VBContextFactory.IsSignificantToken(t));
          token = reader.Token;
          if (context.Kind == DotNetContextKind.SelfAndSiblings)
            context.Kind = DotNetContextKind.NullConditionalSelfAndSiblings;
          break;
        default:
          if (VBTokenId.IsOperatorClassificationType(token.Id))
            return ownerToken;
          break;
      }
    }
    // Each trailing ")" is skipped back to its "("; if the token before that "(" is a delimiter or
    // one of the listed ids, the group is a parenthesized expression and its "(" is the owner
    // start. Otherwise the loop repeats for chained lists such as a(1)(2).x, or ends on the callee
    // token.
    while (token != null && token.Id == VBTokenId.CloseParenthesis)
    {
      if (!VBContextFactory.ScanBackwardOverArgumentList(reader, false))
        return null;
      // With advancePastOpen false the scan leaves the reader on the "(" itself, so it can be
      // returned as the owner start.
      IToken openToken = reader.Token;
      reader.GoToPreviousToken(t => VBContextFactory.IsSignificantToken(t));
      token = reader.Token;
      if (openToken.Id != VBTokenId.OpenParenthesis)
        continue;
      bool opensExpression = false;
      switch (token.Id)
      {
        case 11001:
        case VBTokenId.OpenParenthesis:
        case VBTokenId.OpenCurlyBrace:
        case VBTokenId.XmlEmbeddedExpressionStartDelimiter:
        case VBTokenId.Comma:
        case 11012:
          opensExpression = true;
          break;
        default:
          if (token.Id >= 11230 && token.Id <= 11253)
            opensExpression = true;
          break;
      }
      if (opensExpression)
        return openToken;
    }
    // The last token reached, typically the identifier or keyword before the dot or before a
    // call's argument list.
    return token;
  }

  /// <summary>
  /// Deny list: returns false for the listed ids and true for every other id, so unknown tokens are
  /// treated as allowed. Used by the backward invocation search and, at parenthesis depth zero, by
  /// the forward argument-list scan.
  /// </summary>
  private static bool IsTokenAllowedInInvocation(int tokenId)
  {
    switch (tokenId)
    {
      case VBTokenId.OpenCurlyBrace:
      case VBTokenId.XmlEmbeddedExpressionStartDelimiter:
      case 11019:
      case 11020:
      case 11021:
      case 11068:
      case 11073:
      case 11074:
      case 11075:
      case 11084:
      case 11087:
      case 11102:
      case 11104:
      case 11107:
      case 11108:
      case 11110:
      case 11115:
      case 11117:
      case 11118:
      case 11121:
      case 11126:
      case 11128:
      case 11141:
      case 11144:
      case 11153:
      case 11171:
      case 11174:
      case 11176:
      case 11177:
      case 11181:
      case 11183:
      case 11184:
      case 11186:
      case 11189:
      case 11190:
      case 11191:
      case 11197:
      case 11200:
      case 11211:
      case 11213:
      case 11215:
        return false;
      default:
        return true;
    }
  }

  /// <summary>
  /// Navigation predicate that skips single-line comments, remarks and whitespace; a null token
  /// returns true.
  /// </summary>
  private static bool IsSignificantToken(IToken token)
  {
    if (token != null)
    {
      int id = token.Id;
      if (id == VBTokenId.SingleLineComment || id == VBTokenId.Remark || VBHelper.IsWhitespace(token.Id))
        return false;
    }
    return true;
  }

  /// <summary>
  /// Decides whether a token can carry the context on its own: id -1, id 11001, symbolic operators,
  /// punctuation and whitespace cannot, while identifiers, keywords and literals can.
  /// </summary>
  private static bool IsTokenContextuallySignificant(int tokenId)
  {
    return tokenId != -1 && tokenId != 11001 && !VBHelper.IsSymbolicOperatorOrPunctuation(tokenId) && !VBHelper.IsWhitespace(tokenId);
  }

  /// <summary>
  /// Unlike IsSignificantToken, a null token returns false and comments count as non-whitespace, so
  /// a reader driven by this predicate stops on a comment.
  /// </summary>
  private static bool IsWhitespaceToken(IToken token)
  {
    return token != null && VBHelper.IsWhitespace(token.Id);
  }

  /// <summary>
  /// "MyBase" in any casing becomes a base-reference InstanceExpression with EndOffset 6, its own
  /// length, without calling the parser. Any other text is parsed and kept only when the result is
  /// an Expression whose end equals the text length, so a parse that stops before the end of the
  /// text gives null.
  /// </summary>
  private static Expression ParseExpression(string text)
  {
    if (string.Compare("MyBase", text, StringComparison.OrdinalIgnoreCase) == 0)
    {
      InstanceExpression expression = new InstanceExpression();

      expression.IsBaseReference = true;
      expression.EndOffset = new int?(text.Length);
      return expression;
    }
    IDotNetParseData expressionData = VBParser.ParseExpression(text);
    return expressionData != null && expressionData.Ast is Expression ast && ast.EndOffset == text.Length ? ast : null;
  }

  /// <summary>
  /// Expects the reader on a ")" and walks back, tracking parenthesis and brace depth, until a "("
  /// drives parenthesis depth below zero. On success the reader is on that "(", or on the
  /// significant token before it when advancePastOpen is set; an unbalanced "{", the snapshot start
  /// or the token budget return false with the reader left where it stopped.
  /// </summary>
  private static bool ScanBackwardOverArgumentList(ITextSnapshotReader reader, bool advancePastOpen)
  {
    IToken token = reader.Token;
    int curlyDepth = 0;
    int parenthesisDepth = 0;
    // Starting on the token before the ")" keeps the starting ")" out of the depth count. From the
    // outer ")" of "(a(b))": inner ")" gives depth 1, the inner "(" gives 0, and the outer "("
    // gives -1, which ends the scan.
    reader.GoToPreviousToken(t => VBContextFactory.IsSignificantToken(t));
    token = reader.Token;
    for (int index = 0; token != null; token = reader.Token)
    {
      switch (token.Id)
      {
        case VBTokenId.OpenParenthesis:
          if (--parenthesisDepth < 0)
          {
            if (advancePastOpen)
              reader.GoToPreviousToken(t => VBContextFactory.IsSignificantToken(t));
            return true;
          }
          break;
        case VBTokenId.CloseParenthesis:
          ++parenthesisDepth;
          break;
        case VBTokenId.OpenCurlyBrace:
          if (--curlyDepth < 0)
            return false;
          break;
        case VBTokenId.CloseCurlyBrace:
          ++curlyDepth;
          break;
      }
      // Checked after the token is handled, so a "(" at the very start of the snapshot is still
      // matched.
      if (reader.IsAtSnapshotStart)
        break;
      if (++index > MaxArgumentListTokensToScan)
        return false;
      reader.GoToPreviousToken(t => VBContextFactory.IsSignificantToken(t));
    }
    return false;
  }

  /// <summary>
  /// Expects the reader on a "(" and walks forward to its matching ")", leaving the reader on the
  /// next non-whitespace token on success. On every failure the reader is put back at offset, the
  /// end of the last top-level comma or of the "(", so the caller's text stops after the last
  /// complete argument.
  /// </summary>
  private static bool ScanForwardOverArgumentList(ITextSnapshotReader reader)
  {
    IToken token = reader.Token;
    int curlyDepth = 0;
    int parenthesisDepth = 0;
    // Until a top-level comma is seen, the fallback position is just after the "(".
    int offset = token.EndOffset;
    reader.GoToNextToken(t => VBContextFactory.IsSignificantToken(t));
    token = reader.Token;
    for (int index = 0; token != null && !reader.IsAtSnapshotEnd; token = reader.Token)
    {
      switch (token.Id)
      {
        case VBTokenId.OpenParenthesis:
          ++parenthesisDepth;
          break;
        case VBTokenId.CloseParenthesis:
          if (--parenthesisDepth < 0)
          {
            // The reader moves past the ")" to the next non-whitespace token, and the caller uses
            // its offset as the expression end and trims the text.
            reader.GoToNextToken(t => !VBContextFactory.IsWhitespaceToken(t));
            return true;
          }
          break;
        case VBTokenId.OpenCurlyBrace:
          ++curlyDepth;
          break;
        case VBTokenId.CloseCurlyBrace:
          if (--curlyDepth < 0)
          {
            reader.Offset = offset;
            return false;
          }
          break;
        case VBTokenId.Comma:
          // Commas inside nested parentheses belong to inner calls and do not move the fallback
          // position.
          if (parenthesisDepth == 0)
          {
            offset = token.EndOffset;
            break;
          }
          break;
        case 11109:
          if (parenthesisDepth == 0)
          {
            reader.Offset = offset;
            return false;
          }
          break;
        default:
          // Only tokens at depth zero are checked against the deny list; anything inside nested
          // parentheses is accepted.
          if (parenthesisDepth == 0 && !VBContextFactory.IsTokenAllowedInInvocation(token.Id))
          {
            reader.Offset = offset;
            return false;
          }
          break;
      }
      if (++index <= MaxArgumentListTokensToScan)
        reader.GoToNextToken(t => VBContextFactory.IsSignificantToken(t));
      else
        break;
    }
    reader.Offset = offset;
    return false;
  }

  private static bool ScanForwardOverTypeArgumentList(ITextSnapshotReader reader)
  {
    IToken token = reader.Token;
    int parenthesisDepth = 0;
    reader.GoToNextToken(t => VBContextFactory.IsSignificantToken(t));
    token = reader.Token;
    int tokenCount = 0;
    while (token != null && !reader.IsAtSnapshotEnd)
    {
      switch (token.Id)
      {
        case VBTokenId.OpenParenthesis:
          ++parenthesisDepth;
          break;
        case VBTokenId.CloseParenthesis:
          if (--parenthesisDepth < 0)
          {
            reader.GoToNextToken(t => VBContextFactory.IsSignificantToken(t));
            return true;
          }
          break;
        case VBTokenId.Comma:
        case VBTokenId.Dot:
        case VBTokenId.QuestionMark:
        case VBTokenId.Identifier:
          break;
        default:
          if (!VBHelper.IsNativeType(token.Id))
            return false;
          break;
      }
      if (++tokenCount > MaxArgumentListTokensToScan)
        return false;
      reader.GoToNextToken(t => VBContextFactory.IsSignificantToken(t));
      token = reader.Token;
    }
    return false;
  }

  /// <summary>
  /// Sets the text range a completion would replace: the whole token when it is an identifier,
  /// keyword or number, otherwise an empty range at the reader's offset. TargetSnapshotOffset
  /// starts at that range's start and is then passed through TranslateToParseDataSnapshot when the
  /// document carries IDotNetParseData; otherwise it stays in the reader's snapshot.
  /// </summary>
  private void UpdateInitializationSnapshotRange(
    DotNetContext context,
    ITextSnapshotReader reader,
    IToken token)
  {
    bool replaceWholeToken = false;
    if (token.Id == VBTokenId.Identifier)
      replaceWholeToken = true;
    else if (VBTokenId.IsKeywordClassificationType(token.Id) || VBTokenId.IsNumberClassificationType(token.Id))
      replaceWholeToken = true;
    context.InitializationSnapshotRange = new TextSnapshotRange?(new TextSnapshotRange(reader.Snapshot, replaceWholeToken ? token.TextRange : new TextRange(reader.Offset)));
    context.TargetSnapshotOffset = new TextSnapshotOffset?(new TextSnapshotOffset(reader.Snapshot, context.InitializationSnapshotRange.Value.StartOffset));
    if (!(reader.Snapshot.Document is ICodeDocument document) || !(document.ParseData is IDotNetParseData parseData))
      return;
    TextSnapshotOffset textOffset = TranslateToParseDataSnapshot(parseData, context.TargetSnapshotOffset.Value);
    context.TargetSnapshotOffset = new TextSnapshotOffset?(textOffset);
  }

  /// <summary>
  /// Classifies Location from the token the reader was left on by UpdateTargetExpression. Several
  /// cases apply only when the caret lies past the token's end, so a caret touching the end of that
  /// token is not treated as following it. Tokens not listed fall back to the containing AST node,
  /// but only when no location has been set yet.
  /// </summary>
  private void UpdateLocation(DotNetContext context, ITextSnapshotReader reader)
  {
    IToken token = reader.Token;
    if (token == null)
      return;
    switch (token.Id)
    {
      case 11012:
      case 11230:
      case 11231:
      case 11232:
      case 11233:
      case 11234:
      case 11235:
      case 11236:
      case 11237:
      case 11239:
      case 11240:
      case 11241:
      case 11242:
      case 11243:
      case 11244:
      case 11245:
      case 11246:
      case 11247:
      case 11248:
      case 11249:
      case 11250:
      case 11251:
      case 11252:
      case 11253:
        // Token id 11237 inside an attribute section gives Attribute instead of ExpressionStart,
        // provided nothing has set a location already.
        if (token.Id == 11237 && context.Location == null && context.ContainingAstNode != null && context.ContainingAstNode.Id == DotNetAstNodeId.AttributeSection)
        {
          context.Location = VBContextLocations.Attribute;
          break;
        }
        context.Location = VBContextLocations.ExpressionStart;
        break;
      case 11064:
      case 11066:
      case 11067:
      case 11073:
      case 11108:
      case 11143:
      case 11154:
      case 11164:
      case 11165:
      case 11177:
      case 11181:
      case 11197:
      case 11198:
      case 11205:
      case 11216:
        if (context.SnapshotOffset.Offset > token.EndOffset)
          context.Location = VBContextLocations.ExpressionStart;
        break;
      // Reads forward over whitespace tokens up to the caret; if the first other token is id 11001
      // the location is left unchanged, otherwise the caret counts as an expression start. This
      // moves the reader's offset.
      case 11153:
        if (context.SnapshotOffset.Offset > token.EndOffset)
        {
          bool nothingFollows = false;
          while (token != null && token.EndOffset < context.SnapshotOffset.Offset)
          {
            reader.Offset = token.EndOffset;
            token = reader.ReadToken();
            if (token == null)
              break;
            if (token.Id != VBTokenId.Whitespace)
            {
              nothingFollows = token.Id == 11001;
              break;
            }
          }
          if (!nothingFollows)
            context.Location = VBContextLocations.ExpressionStart;
        }
        break;
      case 11118:
      case 11128:
      case 11183:
      case 11211:
      case 11213:
        if (context.SnapshotOffset.Offset > token.EndOffset)
        {
          // Id 11183 gives Select and the other listed ids give ExpressionStart, but neither
          // applies when the preceding token is id 11109.
          bool isSelect = token.Id == 11183;
          reader.GoToPreviousToken(t => VBContextFactory.IsSignificantToken(t));
          token = reader.Token;
          if (token == null || token.Id != 11109)
            context.Location = isSelect ? VBContextLocations.Select : VBContextLocations.ExpressionStart;
        }
        break;
      case 11068:
        context.Location = VBContextLocations.Type;
        break;
      case 11074:
        // Id 11074 counts as an expression start only when it directly follows id 11183.
        if (context.SnapshotOffset.Offset > token.EndOffset)
        {
          reader.GoToPreviousToken(t => VBContextFactory.IsSignificantToken(t));
          token = reader.Token;
          if (token != null && token.Id == 11183)
            context.Location = VBContextLocations.ExpressionStart;
        }
        break;
      case 11152:
        // Object creation type is chosen only when there is no target yet or the target is a
        // qualified name.
        if (context.SnapshotOffset.Offset > token.EndOffset && (context.TargetExpression == null || this.IsQualifiedName(context.TargetExpression)))
          context.Location = VBContextLocations.ObjectCreationExpressionType;
        break;
      case 11001:
        // For id 11001 the location depends on the token before it; only the listed ids mark an
        // expression start.
        reader.GoToPreviousToken(t => VBContextFactory.IsSignificantToken(t));
        token = reader.Token;
        if (token != null)
        {
          switch (token.Id)
          {
            case 11066:
            case 11067:
            case 11143:
            case 11164:
            case 11165:
            case 11216:
            case 11230:
            case 11231:
            case 11232:
            case 11233:
            case 11234:
            case 11235:
            case 11236:
            case 11237:
            case 11239:
            case 11240:
            case 11241:
            case 11242:
            case 11243:
            case 11244:
            case 11245:
            case 11246:
            case 11247:
            case 11248:
            case 11249:
            case 11250:
            case 11251:
            case 11252:
            case 11253:
              context.Location = VBContextLocations.ExpressionStart;
              break;
          }
        }
        break;
      case VBTokenId.OpenParenthesis:
        // A "(" preceded by one of these ids is treated as an expression start; the same ids are
        // parsed as expressions in UpdateTargetExpression.
        reader.GoToPreviousToken(t => VBContextFactory.IsSignificantToken(t));
        token = reader.Token;
        if (token != null)
        {
          switch (token.Id)
          {
            case 11054:
            case 11076:
            case 11077:
            case 11080:
            case 11083:
            case 11090:
            case 11091:
            case 11092:
            case 11128:
            case 11217:
            case 11218:
            case 11219:
            case 11223:
            case 11224:
            case 11225:
            case 11226:
            case 11228:
            case 11229:
              context.Location = VBContextLocations.ExpressionStart;
              break;
          }
        }
        break;
      case 11238:
        // A preceding identifier is skipped, which only moves the reader; the location is
        // ExpressionStart either way.
        reader.GoToPreviousToken(t => VBContextFactory.IsSignificantToken(t));
        token = reader.Token;
        if (token != null && token.Id == VBTokenId.Identifier)
          reader.GoToPreviousToken(t => VBContextFactory.IsSignificantToken(t));
        context.Location = VBContextLocations.ExpressionStart;
        break;
      default:
        if (context.Location == null && context.ContainingAstNode != null)
        {
          int id = context.ContainingAstNode.Id;
          switch (id)
          {
            case DotNetAstNodeId.AttributeSection:
              context.Location = VBContextLocations.Attribute;
              break;
            case DotNetAstNodeId.InitializerExpression:
              // Requires the initializer's parent to be an ObjectCreationExpression whose type has
              // a non-null, empty rank list; a null ArrayRankSpecifiers makes the comparison true
              // and leaves the method here.
              if (!(context.ContainingAstNode.Parent is ObjectCreationExpression parent) || token == null || parent.Type == null || parent.Type.ArrayRankSpecifiers?.Count != 0)
                break;
              // The creation expression becomes the containing node even when the token is neither
              // "{" nor ",".
              context.ContainingAstNode = parent;
              if (token.Id != VBTokenId.OpenCurlyBrace && token.Id != VBTokenId.Comma)
                break;
              // Member names are only offered right after the opening "{" or after a comma.
              context.Location = VBContextLocations.ObjectCreationExpressionMemberName;
              break;
          }
        }
        break;
    }
  }

  /// <summary>
  /// Chooses the token that carries the context, handles comment, literal, documentation and
  /// preprocessor positions directly, and otherwise builds TargetExpression from the token kind.
  /// For SelfAndSiblings the token is replaced by the owner found by FindOwnerToken, and offset
  /// becomes the owner's end. The reader is left on the chosen token for UpdateLocation.
  /// </summary>
  private void UpdateTargetExpression(
    DotNetContext context,
    ITextSnapshotReader reader,
    bool scanForFullContext)
  {
    IToken token = reader.Token;
    if (token == null)
      return;
    bool usesPreviousToken = false;
    // At the start of a token that cannot carry context, such as a ")" right after "abc", the
    // previous token is used instead, and ReadCharacterReverse moves the reader into it.
    if (reader.IsAtTokenStart && !VBContextFactory.IsTokenContextuallySignificant(token.Id))
    {
      IToken idToken = reader.PeekTokenReverse();
      if (idToken != null && VBContextFactory.IsTokenContextuallySignificant(idToken.Id))
      {
        token = idToken;
        reader.ReadCharacterReverse();
        usesPreviousToken = true;
      }
    }
    // Lexical state 11000 is checked token by token; comment and literal locations apply only when
    // the caret is inside the token, not at its start.
    switch (token.LexicalStateId)
    {
      case 11000:
        switch (token.Id)
        {
          case -1:
          case 11001:
            if (!usesPreviousToken)
            {
              // At id -1 or 11001 directly after a comment token, the caret is still treated as in
              // the comment.
              IToken idToken = reader.PeekTokenReverse();
              if (idToken != null && (idToken.Id == VBTokenId.SingleLineComment || idToken.Id == VBTokenId.Remark))
              {
                context.Location = VBContextLocations.Comment;
                return;
              }
            }
            break;
          case VBTokenId.SingleLineComment:
          case VBTokenId.Remark:
            if (!reader.IsAtTokenStart)
            {
              context.Location = VBContextLocations.Comment;
              return;
            }
            break;
          case 11027:
            if (!reader.IsAtTokenStart)
            {
              context.Location = VBContextLocations.LiteralCharacter;
              // A caret inside a character literal still parses the literal so the target
              // expression is its value.
              this.SetTargetExpression(context, VBContextFactory.ParseExpression(reader.Snapshot.GetSubstring(new TextRange(token.StartOffset, token.EndOffset))), new TextSnapshotOffset(reader.Snapshot, token.StartOffset));
              return;
            }
            break;
          case VBTokenId.StringDoubleQuoted:
          case VBTokenId.InterpolatedStringDoubleQuoted:
            if (!reader.IsAtTokenStart)
            {
              context.Location = VBContextLocations.LiteralString;
              this.SetTargetExpression(context, VBContextFactory.ParseExpression(reader.Snapshot.GetSubstring(new TextRange(token.StartOffset, token.EndOffset))), new TextSnapshotOffset(reader.Snapshot, token.StartOffset));
              return;
            }
            break;
        }
        break;
      case 11003:
        context.Location = VBContextLocations.DocumentationComment;
        return;
      case 11004:
        context.Location = VBContextLocations.PreprocessorDirective;
        return;
    }
    // For sibling kinds, a caret at the start of a line end, comment, literal, a non-significant
    // token or ids 11019 or 11032 belongs to an identifier, id 11142, native type or literal that
    // directly precedes it.
    if ((context.Kind == DotNetContextKind.SelfAndSiblings || context.Kind == DotNetContextKind.NullConditionalSelfAndSiblings) && reader.IsAtTokenStart && !usesPreviousToken)
    {
      bool lookBehind = token.Id == 11001 || token.Id == VBTokenId.SingleLineComment || token.Id == VBTokenId.Remark || token.Id == 11019 || token.Id == 11032 || !VBContextFactory.IsTokenContextuallySignificant(token.Id) || VBHelper.IsLiteral(token.Id);
      if (lookBehind)
      {
        IToken idToken = reader.PeekTokenReverse();
        if (idToken != null)
        {
          switch (idToken.Id)
          {
            case VBTokenId.Identifier:
            case 11142:
              token = idToken;
              reader.ReadCharacterReverse();
              break;
            default:
              if (VBHelper.IsNativeType(idToken.Id) || VBHelper.IsLiteral(idToken.Id))
              {
                token = idToken;
                reader.ReadCharacterReverse();
                break;
              }
              break;
          }
        }
      }
    }
    // Must run before FindOwnerToken moves the reader, so the replacement range is based on the
    // token under the caret.
    this.UpdateInitializationSnapshotRange(context, reader, token);
    // Without an owner search the expression ends at the chosen token's end.
    int offset = token != null ? token.EndOffset : reader.Offset;
    if (context.Kind == DotNetContextKind.SelfAndSiblings)
      token = VBContextFactory.FindOwnerToken(context, reader, out offset);
    if (token != null)
    {
      switch (token.Id)
      {
        // A dot owner means nothing stands before the dot, so the target is a zero-length
        // WithTargetExpression at the dot's start, which is also the offset FindOwnerToken
        // reported.
        case VBTokenId.Dot:
          if (context.Kind != DotNetContextKind.SelfAndSiblings)
            break;
          this.SetTargetExpression(context, new WithTargetExpression()
          {
            StartOffset = new int?(offset),
            EndOffset = new int?(offset)
          }, new TextSnapshotOffset(reader.Snapshot, token.StartOffset));
          break;
        // Id 11213 also yields a zero-length WithTargetExpression, anchored at the token's end
        // instead of its start.
        case 11213:
          this.SetTargetExpression(context, new WithTargetExpression()
          {
            StartOffset = new int?(offset),
            EndOffset = new int?(offset)
          }, new TextSnapshotOffset(reader.Snapshot, token.EndOffset));
          break;
        case VBTokenId.Identifier:
          this.UpdateTargetExpressionForIdentifier(context, reader, offset, scanForFullContext);
          break;
        case 11054:
        case 11076:
        case 11077:
        case 11080:
        case 11083:
        case 11090:
        case 11091:
        case 11092:
        case 11128:
        case 11217:
        case 11218:
        case 11219:
        case 11223:
        case 11224:
        case 11225:
        case 11226:
        case 11228:
        case 11229:
          // These ids are parsed from the token start up to the owner end, so the whole owner text
          // becomes the expression.
          this.SetTargetExpression(context, VBContextFactory.ParseExpression(reader.Snapshot.GetSubstring(new TextRange(token.StartOffset, offset))), new TextSnapshotOffset(reader.Snapshot, token.StartOffset));
          break;
        case 11102:
          // Only the Self kind uses the implicit local declarator; when none exists the context is
          // left unchanged.
          if (context.Kind != DotNetContextKind.Self)
            break;
          TextSnapshotOffset implicitDeclaratorOffset = new TextSnapshotOffset(reader.Snapshot, token.StartOffset);
          Expression declaratorExpression = this.GetImplicitLocalVariableDeclaratorExpression(implicitDeclaratorOffset);
          if (declaratorExpression == null)
            break;
          context.TargetExpression = declaratorExpression;
          context.ContainingAstNode = declaratorExpression;
          context.Location = VBContextLocations.ImplicitLocalVariableType;
          break;
        case VBTokenId.OpenParenthesis:
          // A "(" owner comes from a parenthesized expression in FindOwnerToken, so the text from
          // "(" to the owner end is parsed.
          if (context.Kind != DotNetContextKind.SelfAndSiblings && context.Kind != DotNetContextKind.NullConditionalSelfAndSiblings)
            break;
          this.SetTargetExpression(context, VBContextFactory.ParseExpression(reader.Snapshot.GetSubstring(new TextRange(token.StartOffset, offset))), new TextSnapshotOffset(reader.Snapshot, token.StartOffset));
          break;
        default:
          if (VBHelper.IsNativeType(token.Id))
          {
            // Native type keywords are not parsed; CreateNativeTypeExpression builds the
            // Global.System access directly from the token text.
            this.SetTargetExpression(context, VBContextFactory.CreateNativeTypeExpression(reader.TokenText), new TextSnapshotOffset(reader.Snapshot, token.StartOffset));
            break;
          }
          if (token.Id == 11142 || VBHelper.IsLiteral(token.Id))
          {
            this.SetTargetExpression(context, VBContextFactory.ParseExpression(reader.Snapshot.GetSubstring(new TextRange(token.StartOffset, offset))), new TextSnapshotOffset(reader.Snapshot, token.StartOffset));
            break;
          }
          break;
      }
    }
  }

  /// <summary>
  /// Widens an identifier into the full expression around it: forward over a following argument
  /// list when scanForFullContext is set, and backward through dots, "?." and argument lists to the
  /// start of the chain. An unfinished call is closed before parsing; if that still fails, the text
  /// up to "(" plus "()" is tried.
  /// </summary>
  private void UpdateTargetExpressionForIdentifier(
    DotNetContext context,
    ITextSnapshotReader reader,
    int expressionEndOffset,
    bool scanForFullContext)
  {
    IToken idToken = reader.Token;
    if (idToken == null)
      return;
    TextRange textRange = idToken.TextRange;
    int expressionStartOffset = idToken.StartOffset;
    reader.GoToNextToken(t => VBContextFactory.IsSignificantToken(t));
    IToken token = reader.Token;
    bool includesCall = false;
    int? argumentListOffset = new int?();
    string scanForwardEditText = string.Empty;
    if (token != null && scanForFullContext && token.Id == VBTokenId.OpenParenthesis)
    {
      int parenthesisOffset = token.StartOffset;
      reader.GoToNextToken(t => VBContextFactory.IsSignificantToken(t));
      reader.Offset = parenthesisOffset;
      argumentListOffset = new int?(parenthesisOffset);
      if (!VBContextFactory.ScanForwardOverArgumentList(reader))
        scanForwardEditText = "()";
      // Math.Max keeps the identifier's own end when the scan restores the reader to an earlier
      // offset.
      expressionEndOffset = Math.Max(expressionEndOffset, reader.Offset);
      includesCall = true;
    }
    // The backward walk starts at the identifier itself, not where the forward scan left the
    // reader.
    reader.Offset = textRange.StartOffset;
    while (!reader.IsAtSnapshotStart)
    {
      reader.GoToPreviousToken(t => VBContextFactory.IsSignificantToken(t));
      IToken chainToken = reader.Token;
      if (chainToken == null)
        break;
      switch (chainToken.Id)
      {
        case 11001:
          // One id 11001 token between chain links is skipped.
          reader.GoToPreviousToken(t => VBContextFactory.IsSignificantToken(t));
          chainToken = reader.Token;
          break;
        case 11152:
          // A called identifier preceded by id 11152 includes that token; the chain then ends at
          // the check below.
          if (includesCall)
            expressionStartOffset = chainToken.StartOffset;
          break;
      }
      // The chain ends at the first token that is not a dot. Everything from expressionStartOffset
      // on forms the expression.
      if (chainToken == null || chainToken.Id != VBTokenId.Dot)
        break;
      // The dot belongs to the expression; a "?" before it is skipped so "?." chains continue.
      expressionStartOffset = chainToken.StartOffset;
      reader.GoToPreviousToken(t => VBContextFactory.IsSignificantToken(t));
      chainToken = reader.Token;
      if (chainToken != null && chainToken.Id == VBTokenId.QuestionMark)
      {
        reader.GoToPreviousToken(t => VBContextFactory.IsSignificantToken(t));
        chainToken = reader.Token;
      }
      if (chainToken == null)
        break;
      if (chainToken.Id != VBTokenId.Identifier)
      {
        // The owner before the dot is an argument list; the token before its "(" decides where the
        // expression starts. Delimiters start it right after themselves, listed ids and strings
        // include themselves, and an identifier is included and marks a call.
        while (chainToken.Id == VBTokenId.CloseParenthesis)
        {
          if (!VBContextFactory.ScanBackwardOverArgumentList(reader, true))
            break;
          chainToken = reader.Token;
          if (chainToken == null)
            break;
          switch (chainToken.Id)
          {
            case 11001:
            case VBTokenId.OpenParenthesis:
            case VBTokenId.OpenCurlyBrace:
            case VBTokenId.XmlEmbeddedExpressionStartDelimiter:
            case VBTokenId.Comma:
            case 11012:
            case 11230:
            case 11231:
            case 11232:
            case 11233:
            case 11234:
            case 11235:
            case 11236:
            case 11237:
            case 11238:
            case 11239:
            case 11240:
            case 11241:
            case 11242:
            case 11243:
            case 11244:
            case 11245:
            case 11246:
            case 11247:
            case 11248:
            case 11249:
            case 11250:
            case 11251:
            case 11252:
            case 11253:
              expressionStartOffset = chainToken.EndOffset;
              break;
            case VBTokenId.StringDoubleQuoted:
            case VBTokenId.InterpolatedStringDoubleQuoted:
            case 11054:
            case 11076:
            case 11077:
            case 11080:
            case 11083:
            case 11090:
            case 11091:
            case 11092:
            case 11128:
            case 11142:
            case 11217:
            case 11218:
            case 11219:
            case 11223:
            case 11224:
            case 11225:
            case 11226:
            case 11228:
            case 11229:
              expressionStartOffset = chainToken.StartOffset;
              break;
            case VBTokenId.Identifier:
              expressionStartOffset = chainToken.StartOffset;
              includesCall = true;
              break;
          }
        }
        if (chainToken == null)
          break;
        // An identifier owner is taken and the walk continues with the token before it.
        if (chainToken.Id == VBTokenId.Identifier)
        {
          expressionStartOffset = chainToken.StartOffset;
          continue;
        }
        // Id 11142, native types and literals end the chain but are included in it.
        if (chainToken.Id == 11142 || VBHelper.IsNativeType(chainToken.Id) || VBHelper.IsLiteral(chainToken.Id))
          expressionStartOffset = chainToken.StartOffset;
        break;
      }
      // Reached when the owner before the dot is an identifier, which becomes the new start before
      // the walk goes on.
      expressionStartOffset = chainToken.StartOffset;
    }
    string expressionText = reader.Snapshot.GetSubstring(new TextRange(expressionStartOffset, expressionEndOffset)).Trim();
    string editText = expressionText;
    // For "Foo.Bar(a, " the forward scan restores the reader to after the comma, giving
    // "Foo.Bar(a,", which becomes "Foo.Bar(a,Nothing)" here.
    if (scanForwardEditText == "()")
    {
      if (editText.EndsWith(",", StringComparison.Ordinal))
        editText += "Nothing)";
      else if (!editText.EndsWith(")", StringComparison.Ordinal))
        editText += ")";
    }
    Expression expression = VBContextFactory.ParseExpression(editText);
    if (expression == null && argumentListOffset.HasValue && !string.IsNullOrEmpty(scanForwardEditText))
    {
      // Fallback keeps only the text before the "(": with the "(" 7 characters after the start,
      // "Foo.Bar(a," becomes "Foo.Bar" plus "()".
      expressionText = expressionText.Substring(0, Math.Max(0, argumentListOffset.Value - expressionStartOffset)) + scanForwardEditText;
      expression = VBContextFactory.ParseExpression(expressionText);
    }
    // The target is set even when both parses failed, anchored at the expression start.
    this.SetTargetExpression(context, expression, new TextSnapshotOffset(reader.Snapshot, expressionStartOffset));
    if (!DotNetContextFactoryBase.IsAttributeInvocation(expression))
      return;
    context.Location = VBContextLocations.Attribute;
  }

  /// <summary>
  /// Uses the full scan, which includes looking forward over a following argument list.
  /// </summary>
  public override IDotNetContext CreateContext(
    TextSnapshotOffset snapshotOffset,
    DotNetContextKind kind)
  {
    return this.CreateContext(snapshotOffset, kind, true);
  }

  /// <summary>
  /// Runs the steps in a fixed order on one reader: the invocation search leaves the reader before
  /// the "(", so for ContainingInvocation the target becomes the invoked expression; then the
  /// target expression, the location and, for invocations, a check against the AST. If the
  /// invocation search fails, the context is returned with only its offset, kind and project
  /// assembly.
  /// </summary>
  public IDotNetContext CreateContext(
    TextSnapshotOffset snapshotOffset,
    DotNetContextKind kind,
    bool scanForFullContext)
  {
    // Returns null when the snapshot's document is not a code document or no reader can be
    // obtained at the offset.
    if (!(snapshotOffset.Snapshot.Document is ICodeDocument document) || !(snapshotOffset.Snapshot.GetReader(snapshotOffset.Offset) is ITextSnapshotReader reader))
      return null;
    DotNetContext context = new DotNetContext(snapshotOffset, kind);
    // The project assembly comes from the document language's services and is only set when a
    // language is present.
    if (document.Language != null)
      context.ProjectAssembly = ((IServiceLocator) document.Language).GetService<IProjectAssembly>();
    if (kind == DotNetContextKind.ContainingInvocation && !VBContextFactory.FindContainingInvocation(context, reader))
      return context;
    this.UpdateTargetExpression(context, reader, scanForFullContext);
    if (context.TargetExpression == null && context.ContainingAstNode == null)
      this.SetTargetExpression(context, null, new TextSnapshotOffset(reader.Snapshot, (int) snapshotOffset));
    if (context.Kind == DotNetContextKind.SelfAndSiblings || context.Kind == DotNetContextKind.NullConditionalSelfAndSiblings)
      this.UpdateLocation(context, reader);
    if (kind == DotNetContextKind.ContainingInvocation && context.TargetExpression != null)
      DotNetContextFactoryBase.ValidateContainingInvocationByAst(context);
    return context;
  }
}
