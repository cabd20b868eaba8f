using System;
using System.Collections.Generic;
using System.Linq;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Parsing;
using ActiproSoftware.Text.Parsing.LLParser;
using ActiproSoftware.Text.Parsing.LLParser.Implementation;
using ActiproSoftware.Text.Parsing.Implementation;
using ActiproSoftware.Text.Utility;

// Ignore Spelling: CALVOBEX Ast astNode

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Implementation {

  /// <summary>
  /// Represents an LL grammar base class for the .NET languages.
  /// </summary>
  public abstract class DotNetGrammarBase : Grammar {

    /// <summary>
    /// Initializes a new instance of the <see cref="DotNetGrammarBase"/> class.
    /// </summary>
    /// <param name="key">The unique key for this instance.</param>
    protected DotNetGrammarBase(string key) : base(key) {
    }

    /// <summary>
    /// Returns a parse syntax tree construction <see cref="MemberAccess"/> node for a native type reference (<c>global::System.&lt;typename&gt;</c>).
    /// </summary>
    /// <param name="typeName">The name of the type.</param>
    /// <returns>A <see cref="ITreeConstructionNode"/> instance.</returns>
    internal static ITreeConstructionNode AstNativeTypeMemberAccess(string typeName) {
      // Builds the tree for global::System.<typeName>. For "Int32", the outer member access
      // targets a global-kind access to "System" and is named "Int32".
      return Ast<MemberAccess>().SetProperty(e => e.TargetExpression,
        Ast<MemberAccess>().SetProperty(e => e.Kind, MemberAccessKind.Global).SetProperty(e => e.Name,
          Ast<SimpleName>().SetProperty(n => n.Text, "System")
        )
      ).SetProperty(e => e.Name,
        Ast<SimpleName>().SetProperty(n => n.Text, typeName)
      );
    }

    /// <summary>
    /// True only when both expressions are non-null and both operators appear in the list. A null
    /// or empty list gives false.
    /// </summary>
    internal static bool BinaryOperatorKindCheck(BinaryOperatorExpression expr1, BinaryOperatorExpression expr2, params OperatorKind[] operators) {
      return expr1 is not null && expr2 is not null && operators is not null && operators.Contains(expr1.Operator) && operators.Contains(expr2.Operator);
    }

    /// <summary>
    /// Gets a collection of <see cref="NonTerminal"/> instances corresponding to the specified keys.
    /// </summary>
    /// <param name="state">The current <see cref="IParserState"/>.</param>
    /// <param name="keys">An array of zero or more keys.</param>
    /// <returns>An array of <see cref="NonTerminal"/> instances.</returns>
    internal static NonTerminal[] GetNonTerminals(IParserState state, params string[] keys) {
      if (keys is null) {
        throw new ArgumentNullException(nameof(keys));
      }

      // Keys that the grammar does not define are skipped without error, so the result can be
      // shorter than keys. It keeps the order of the keys.
      List<NonTerminal> nonTerminals = new List<NonTerminal>();
      foreach (string key in keys) {
        if (state.Parser.Grammar.NonTerminals.TryGetValue(key, out NonTerminal value)) {
          nonTerminals.Add(value);
        }
      }

      return nonTerminals.ToArray();
    }

    internal static void ReportError(IParserState state, ParseErrorLevel level, string description, IAstNode astNode) {
      if (state is null) {
        throw new ArgumentNullException(nameof(state));
      }

      if (astNode is null) {
        throw new ArgumentNullException(nameof(astNode));
      }

      // A node with an end offset gets a range from its start to its end. A node with no end
      // offset gets an empty range at its start.
      if (astNode.StartOffset != null) {
        state.ReportError(new ParseError(level, description, new TextPositionRange(
          state.TokenReader.OffsetToPosition((int)astNode.StartOffset),
          state.TokenReader.OffsetToPosition((int)(astNode.EndOffset ?? astNode.StartOffset))
        )));
      }
      else {
        // A node with no start offset has no text to point at, so the error is reported without a
        // range of its own.
        state.ReportError(level, description);
      }
    }
  }
}
