/*
 * Supplies part of a Visual Basic grammar for an LL parser: a semantic check on declaration
 * modifiers, token-skipping error recovery, lookahead predicates and custom tree construction
 * nodes that reshape the AST nodes the grammar builds. The modifier check reads the labelled
 * "modifiers" and "decl" matches from the parser state's AST node builder and reports an error for
 * each modifier not allowed for the declaration's node id. The recovery routine and the CanMatch
 * predicates find non-terminals by key, so they depend on the constructor registering those keys
 * in NonTerminals first. Each tree construction node calls CreateNode on its wrapped child nodes
 * with the same match collection and then patches or merges the results into one node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Parsing;
using ActiproSoftware.Text.Parsing.LLParser;
using ActiproSoftware.Text.Parsing.LLParser.Implementation;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Implementation;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.VB.Implementation
{

	public partial class VBGrammar: DotNetGrammarBase
	{
    /// <summary>
    /// Runs while an AST node is being built and checks each child of the first "modifiers" match
    /// against a per-node-id allow list for the last "decl" match; nothing happens when either
    /// match or node is missing, or when the modifiers node has no children.
    /// </summary>
    private void ValidateTypeOrMemberDeclarationModifiers(IParserState state)
    {
      IAstNodeMatch modifiersMatch = state.AstNodeBuilder.Matches.FirstOrDefault<IAstNodeMatch>(m => m.Label == "modifiers");
      if (modifiersMatch != null && modifiersMatch.Node != null && modifiersMatch.Node.HasChildren)
      {
        IAstNodeMatch declMatch = state.AstNodeBuilder.Matches.LastOrDefault<IAstNodeMatch>(m => m.Label == "decl");
        if (declMatch != null && declMatch.Node != null)
        {
          // Inside the inner switches, continue accepts the current modifier and moves to the next
          // one, while break leaves both switches and falls through to the error report below.
          foreach (IAstNode child in modifiersMatch.Node.Children)
          {
            // A node id with no case here matches nothing, so every modifier on such a declaration
            // goes on to the error report.
            switch (declMatch.Node.Id)
            {
              case 10022:
                switch (child.Value)
                {
                  case "Assembly":
                  case "Abstract":
                  case "Final":
                  case "Partial":
                  case "Private":
                  case "Family":
                  case "Public":
                  case "New":
                    continue;
                  default:
                    break;
                }
                break;
              case 10032:
              case 10042:
                switch (child.Value)
                {
                  case "Assembly":
                  case "Private":
                  case "Family":
                  case "Public":
                  case "New":
                    continue;
                  default:
                    break;
                }
                break;
              case 10064:
                switch (child.Value)
                {
                  case "Assembly":
                  case "Partial":
                  case "Private":
                  case "Family":
                  case "Public":
                  case "New":
                    continue;
                  default:
                    break;
                }
                break;
              case 10116:
                switch (child.Value)
                {
                  case "Assembly":
                  case "Partial":
                  case "Private":
                  case "Family":
                  case "Public":
                  case "New":
                    continue;
                  default:
                    break;
                }
                break;
              case 10028:
                switch (child.Value)
                {
                  case "Assembly":
                  case "Private":
                  case "Family":
                  case "Public":
                  case "Static":
                    continue;
                  default:
                    break;
                }
                break;
              case 10045:
                switch (child.Value)
                {
                  case "Assembly":
                  case "Private":
                  case "Family":
                  case "Public":
                  case "New":
                  case "Static":
                    continue;
                  default:
                    break;
                }
                break;
              case 10051:
                switch (child.Value)
                {
                  case "Assembly":
                  case "ReadOnly":
                  case "Private":
                  case "Family":
                  case "Public":
                  case "Static":
                  case "New":
                  case "WithEvents":
                    continue;
                  default:
                    break;
                }
                break;
              case 10079:
                switch (child.Value)
                {
                  case "Assembly":
                  case "Overloads":
                  case "Private":
                  case "Family":
                  case "Public":
                  case "New":
                    continue;
                  case "Iterator":
                  case "Override":
                  case "Virtual":
                  case "Partial":
                  case "Static":
                  case "Async":
                  case "Final":
                    // These modifiers are accepted unless the declaration is a MethodDeclaration
                    // whose Modifiers include the External flag; a node of any other type accepts
                    // them.
                    if (!(declMatch.Node is MethodDeclaration methodDeclaration) || (methodDeclaration.Modifiers & Modifiers.External) != Modifiers.External)
                      continue;
                    break;
                  case "Abstract":
                    // Because && binds tighter than ||, Abstract is accepted when the node is not
                    // a MethodDeclaration, or when it is not External and also has no body.
                    if (!(declMatch.Node is MethodDeclaration abstractMethodDeclaration) || (abstractMethodDeclaration.Modifiers & Modifiers.External) != Modifiers.External && abstractMethodDeclaration.Body == null)
                      continue;
                    break;
                  default:
                    break;
                }
                break;
              case 10085:
                switch (child.Value)
                {
                  case "Narrowing":
                  case "Overloads":
                  case "Public":
                  case "New":
                  case "Static":
                  case "Widening":
                    continue;
                  default:
                    break;
                }
                break;
              case 10094:
                switch (child.Value)
                {
                  case "Assembly":
                  case "Override":
                  case "Iterator":
                  case "ReadOnly":
                  case "Final":
                  case "Overloads":
                  case "WriteOnly":
                  case "Virtual":
                  case "Private":
                  case "Default":
                  case "Family":
                  case "Public":
                  case "Static":
                  case "New":
                    continue;
                  case "Abstract":
                    // Abstract on a property is rejected only when the node is a
                    // PropertyDeclaration whose body has accessors.
                    if (!(declMatch.Node is PropertyDeclaration propertyDeclaration) || propertyDeclaration.Body == null || !propertyDeclaration.Body.HasAccessors)
                      continue;
                    break;
                  default:
                    break;
                }
                break;
            }
            // A modifier is reported only when it has both a start and an end offset, so modifier
            // nodes without a source span are never flagged.
            if (child.StartOffset.HasValue && child.EndOffset.HasValue)
            {
              // The keyword text comes from the modifier value and from whether the declaration
              // node is a TypeDeclaration, and it is then placed in the resource message for the
              // error.
              string keywordForModifier = VBHelper.GetKeywordForModifier(child.Value, declMatch.Node is TypeDeclaration);
              DotNetGrammarBase.ReportError(state, ParseErrorLevel.Error, ResourceAdapter.GetString(ResourceAdapterKey.VBParseErrorModifierInvalid, (object) keywordForModifier), child);
            }
          }
        }
      }
    }

    /// <summary>
    /// Error recovery that advances the token reader until a listed non-terminal can match. It
    /// returns true on a match or when the starting end block closes, and false at the end of
    /// input. The optional pair of token ids is the End sequence that closes the enclosing block.
    /// </summary>
    private static bool AdvanceToNonTerminals(
      IParserState state,
      int? endBlockTokenId1,
      int? endBlockTokenId2,
      bool requiresStatementTerminator,
      params string[] keys)
		{
			// Used to store nested end block tokens that must match up so that we can skip them when looking ahead for the target non-terminal
			List<int[]> endBlockStack = null;
			// Each stack entry is one token id, or a pair such as End followed by a block keyword,
			// and index 0 is the innermost open block.
			if (endBlockTokenId1.HasValue)
			{
				// Define the initial stack
				endBlockStack = new List<int[]>();
				if (endBlockTokenId2.HasValue)
					endBlockStack.Insert(0, new int[] { endBlockTokenId1.Value, endBlockTokenId2.Value });
				else
					endBlockStack.Insert(0, new int[] { endBlockTokenId1.Value });
			}

			// Convert the keys to an array of non-terminal symbols
			NonTerminal[] nonTerminals = DotNetGrammarBase.GetNonTerminals(state, keys);

			// Advance until a match is found
			while (!(state.TokenReader.IsAtEnd))
			{
				#region Validate Tokens

				// The token scan runs only when an end block was given; otherwise the loop just
				// advances and tries the non-terminals.
				if ((endBlockStack != null))
				{
					// Check for end block matches
					if (state.TokenReader.LookAheadToken.Id == endBlockStack[0][0])
					{
						// A single-token entry matches on the lookahead alone, and a pair also
						// needs the second lookahead token to match, all without consuming
						// anything.
						if (
							((endBlockStack[0].Length == 1) ||
							(state.TokenReader.GetLookAheadToken(2).Id == endBlockStack[0][1])))
						{
							// The innermost block is closed. Example: the stack starts as [End
							// Sub] and an If pushes [End If]; then "End If" pops that entry, and a
							// later "End Sub" empties the stack and returns true.
							endBlockStack.RemoveAt(0);
              if (endBlockStack.Count == 0) {
								return true;
							}
						}
						else if (state.TokenReader.LookAheadToken.Id == VBTokenId.IntEnd)
						{
							state.TokenReader.Advance();
							state.TokenReader.Advance();
						}
          }
          else {
            int tokenId = state.TokenReader.LookAheadToken.Id;
            switch (tokenId)
            {
              // A lone End stops recovery only when the starting end block itself begins with End;
              // otherwise it is skipped like any other token.
              case VBTokenId.IntEnd:
                if (!endBlockTokenId1.HasValue || endBlockTokenId1.Value != VBTokenId.IntEnd)
                  break;
                return true;
              // A line terminator or colon ends the current statement, and from then on the
              // candidate non-terminals may be tried.
              case VBTokenId.LineTerminator:
              case VBTokenId.Colon:
                requiresStatementTerminator = false;
                break;
              // Each of these keywords opens a nested block, so a pair [End, keyword] is pushed,
              // and that nested End must be skipped before the outer End can count.
              case VBTokenId.IntClass:
              case VBTokenId.IntFunction:
              case VBTokenId.IntGet:
              case VBTokenId.IntIf:
              case VBTokenId.IntModule:
              case VBTokenId.IntProperty:
              case VBTokenId.IntSelect:
              case VBTokenId.IntSet:
              case VBTokenId.IntSub:
              case VBTokenId.IntTry:
              case VBTokenId.IntWhile:
              case VBTokenId.IntWith:
                endBlockStack.Insert(0, new int[2]
                {
                  VBTokenId.IntEnd,
                  state.TokenReader.LookAheadToken.Id
                });
                break;
            }
					}
        }

				#endregion

				#region Check for Matching Non Terminals

				// The non-terminals are tried in the order of keys, and the first one that can
				// match at the current token stops the scan before that token is consumed.
				if (!(requiresStatementTerminator))
				{
					// Iterate the non-terminal collection
					foreach (NonTerminal nonTerminal in nonTerminals)
					{
						// If the non-terminal can match, return true
						if (nonTerminal.CanMatch(state))
							return true;
					}
				}

				#endregion

				// Advance to the next token
				state.TokenReader.Advance();
			}

			// No match found
			return false;
		}

    private bool CanMatchNamedArgument(IParserState state)
    {
      // A named argument is an identifier or keyword followed by a ColonAssign token. The second
      // lookahead token is checked without consuming anything.
      if (this.identifierOrKeyword.CanMatch(state))
        return state.TokenReader.GetLookAheadToken(2).Id == VBTokenId.ColonAssign;
      return false;
    }

    /// <summary>
    /// Each statement predicate passes true so that only the "Statement" non-terminal is tried, and
    /// each lists the tokens that close its block, such as ElseIf and Else for an If body.
    /// </summary>
    private bool CanMatchStatementBeforeEnd(IParserState state) => VBGrammar.CanMatchIfNotEnd(state, true, VBTokenId.IntEnd);

    private bool CanMatchStatementBeforeEndOrElse(IParserState state) => VBGrammar.CanMatchIfNotEnd(state, true, VBTokenId.IntEnd, VBTokenId.IntElseIf, VBTokenId.IntElse);

    private bool CanMatchStatementBeforeEndOrCase(IParserState state) => VBGrammar.CanMatchIfNotEnd(state, true, VBTokenId.IntEnd, VBTokenId.IntCase);

    /// <summary>
    /// The member predicates pass false, so class, module, namespace and type declarations are all
    /// tried until End appears.
    /// </summary>
    private bool CanMatchMemberBeforeEnd(IParserState state) => VBGrammar.CanMatchIfNotEnd(state, false, VBTokenId.IntEnd);

    /// <summary>
    /// Statements inside this block are tried until a Loop token is reached.
    /// </summary>
    private bool CanMatchStatementBeforeBlockClose(IParserState state) => VBGrammar.CanMatchIfNotEnd(state, true, VBTokenId.IntLoop);

    private bool CanMatchTypeMemberBeforeEnd(IParserState state) => VBGrammar.CanMatchIfNotEnd(state, false, VBTokenId.IntEnd);

    /// <summary>
    /// Statements inside this block are tried until a Next token is reached.
    /// </summary>
    private bool CanMatchStatementBeforeLoop(IParserState state) => VBGrammar.CanMatchIfNotEnd(state, true, VBTokenId.IntNext);

    private bool CanMatchIdentifierOrContextualKeyword(IParserState state) => this.identifierOrContextualKeyword.CanMatch(state);

    private bool CanMatchNamespaceMemberBeforeEnd(IParserState state) => VBGrammar.CanMatchIfNotEnd(state, false, VBTokenId.IntEnd);

    private bool CanMatchStatementBeforeEndCatchOrFinally(IParserState state) => VBGrammar.CanMatchIfNotEnd(state, true, VBTokenId.IntEnd, VBTokenId.IntCatch, VBTokenId.IntFinally);

    /// <summary>
    /// These instances are also stored under their own names in NonTerminals by the constructor, so
    /// a lookup by key returns the same objects these fields hold.
    /// </summary>
    private readonly NonTerminal identifierOrKeyword = new NonTerminal("IdentifierOrKeyword");

    private readonly NonTerminal identifierOrContextualKeyword = new NonTerminal("IdentifierOrContextualKeyword");

    /// <summary>
    /// Creates the grammar and registers, by key, the non-terminals that error recovery and the
    /// list predicates look up.
    /// </summary>
    public VBGrammar() : base("Visual Basic")
    {
      // Each key gets its own NonTerminal, and CanMatchIfNotEnd and AdvanceToNonTerminals find
      // these entries by the exact key strings used here.
      foreach (string key in new[] { "Statement", "ElseIfStatement", "CaseStatement", "CatchStatement", "FinallyStatement", "ClassMemberDeclaration",
        "ModuleMemberDeclaration", "PropertyAccessorDeclaration", "NamespaceDeclaration", "TypeDeclaration", "AttributeStatement", "ImportsStatements", "OptionStatement" })
        this.NonTerminals[key] = new NonTerminal(key);
      // Registering the field instances, instead of new ones, keeps the predicates that use the
      // fields and the lookups by key on the same non-terminal objects.
      this.NonTerminals["IdentifierOrKeyword"] = this.identifierOrKeyword;
      this.NonTerminals["IdentifierOrContextualKeyword"] = this.identifierOrContextualKeyword;
    }

    /// <summary>
    /// Returns false when the next token is one of the terminators; otherwise whether a statement
    /// (or, for false, a member declaration) can start there.
    /// </summary>
    private static bool CanMatchIfNotEnd(IParserState state, bool isStatement, params int[] terminatorTokenIds)
    {
      // Running out of tokens gives a null lookahead, and that counts as no match.
      ActiproSoftware.Text.Lexing.IToken token = state.TokenReader.LookAheadToken;
      if ((token == null) || terminatorTokenIds.Contains(token.Id))
        return false;
      // Statements are matched with one key, while declaration contexts try four keys in the order
      // listed.
      string[] keys = isStatement ? new[] { "Statement" } : new[] { "ClassMemberDeclaration", "ModuleMemberDeclaration", "NamespaceDeclaration", "TypeDeclaration" };
      // Any stops at the first non-terminal that can match, so the key order decides which one is
      // evaluated first.
      return GetNonTerminals(state, keys).Any(n => n.CanMatch(state));
    }

    /// <summary>
    /// Like the named-argument test: an identifier or keyword at the first lookahead and
    /// ColonAssign at the second, as in "Name := value", with no tokens consumed.
    /// </summary>
    private bool CanMatchNamedFieldInitializer(IParserState state)
    {
      if (this.identifierOrKeyword.CanMatch(state))
        return state.TokenReader.GetLookAheadToken(2).Id == VBTokenId.ColonAssign;
      return false;
    }

    /// <summary>
    /// Combines an event declaration with what follows its name: a QualifiedName becomes the
    /// delegate type, and any other node becomes a delegate declaration built from its parameters.
    /// </summary>
    private class EventDeclarationTreeConstructionNode : ParentTreeConstructionNodeBase
		{
			private ITreeConstructionNode declarationNode;
			private ITreeConstructionNode parametersOrTypeNode;

      public EventDeclarationTreeConstructionNode(
        ITreeConstructionNode declarationNode,
        ITreeConstructionNode parametersOrTypeNode)
        : base(new ITreeConstructionNode[2]
        {
          declarationNode,
          parametersOrTypeNode
        })
      {
        this.declarationNode = declarationNode != null ? declarationNode : throw new ArgumentNullException(nameof (declarationNode));
        this.parametersOrTypeNode = parametersOrTypeNode != null ? parametersOrTypeNode : throw new ArgumentNullException(nameof (parametersOrTypeNode));
      }

      public override IAstNode CreateNode(IAstNodeMatchCollection matches)
      {
        // Anything other than an EventDeclaration gives null, and that null is returned without
        // building the second child.
        EventDeclaration eventDeclaration = this.declarationNode.CreateNode(matches) as EventDeclaration;
        if (eventDeclaration != null)
        {
          IAstNode parametersOrType = this.parametersOrTypeNode.CreateNode(matches);
          if (parametersOrType != null)
          {
            // The as cast gives null for any node that is not a QualifiedName, and that null
            // selects the delegate-declaration branch below.
            eventDeclaration.DelegateType = parametersOrType as QualifiedName;
            if (eventDeclaration.DelegateType == null)
            {
              // The new delegate declaration takes the span of the parameters-or-type node.
              eventDeclaration.DelegateDeclaration = new DelegateDeclaration()
              {
                StartOffset = parametersOrType.StartOffset,
                EndOffset = parametersOrType.EndOffset
              };
              if (parametersOrType.HasChildren)
              {
                // Only ParameterDeclaration children are moved across, and any other child is
                // ignored.
                foreach (IAstNode child in parametersOrType.Children)
                {
                  ParameterDeclaration parameter = child as ParameterDeclaration;
                  if (parameter != null)
                    eventDeclaration.DelegateDeclaration.Parameters.Add(parameter);
                }
              }
            }
          }
          else
            eventDeclaration.DelegateDeclaration = new DelegateDeclaration();
        }
        return eventDeclaration;
      }
		}

		/// <summary>
		/// Builds a statement either from a statement node, whose assignment target is then
		/// replaced, or from a bare invocation expression.
		/// </summary>
		private class ExpressionStatementTreeConstructionNode : ParentTreeConstructionNodeBase
		{
			ITreeConstructionNode expressionNode;
			ITreeConstructionNode statementNode;

      public ExpressionStatementTreeConstructionNode(
        ITreeConstructionNode expressionNode,
        ITreeConstructionNode statementNode)
        : base(new ITreeConstructionNode[2]
        {
          expressionNode,
          statementNode
        })
      {
        this.expressionNode = expressionNode != null ? expressionNode : throw new ArgumentNullException(nameof (expressionNode));
        this.statementNode = statementNode != null ? statementNode : throw new ArgumentNullException(nameof (statementNode));
      }

      public override IAstNode CreateNode(IAstNodeMatchCollection matches)
      {
        // When the statement child already forms an ExpressionStatement whose expression is an
        // assignment, its left side is replaced by the expression child's result, which is null if
        // that result is not an Expression.
        if (this.statementNode.CreateNode(matches) is ExpressionStatement expressionStatement)
        {
          if (expressionStatement.Expression is AssignmentExpression assignment)
            assignment.LeftExpression = this.expressionNode.CreateNode(matches) as Expression;
          return expressionStatement;
        }
        // Otherwise only an invocation becomes a statement; any other expression, or a null match
        // collection, gives null.
        if (!(this.expressionNode.CreateNode(matches) is InvocationExpression invocation) || matches == null)
          return null;
        // The new statement spans the whole match collection, not just the invocation.
        int? startOffset = new int?(matches.StartOffset);
        int? endOffset = new int?(matches.EndOffset);
        return new ExpressionStatement()
        {
          StartOffset = startOffset,
          EndOffset = endOffset,
          Expression = invocation
        };
      }
		}

		/// <summary>
		/// Builds a method declaration and attaches a separately parsed character-set argument to
		/// an attribute the method already carries.
		/// </summary>
		private class ExternalMethodDeclarationTreeConstructionNode : ParentTreeConstructionNodeBase
		{
			ITreeConstructionNode declarationNode;
			ITreeConstructionNode charSetNode;

      public ExternalMethodDeclarationTreeConstructionNode(
        ITreeConstructionNode declarationNode,
        ITreeConstructionNode charSetNode)
        : base(new ITreeConstructionNode[2]
        {
          declarationNode,
          charSetNode
        })
      {
        this.declarationNode = declarationNode != null ? declarationNode : throw new ArgumentNullException(nameof (declarationNode));
        this.charSetNode = charSetNode != null ? charSetNode : throw new ArgumentNullException(nameof (charSetNode));
      }

      public override IAstNode CreateNode(IAstNodeMatchCollection matches)
      {
        MethodDeclaration methodDeclaration = this.declarationNode.CreateNode(matches) as MethodDeclaration;
        if (methodDeclaration != null)
        {
          AttributeArgument charSetArgument = this.charSetNode.CreateNode(matches) as AttributeArgument;
          if (charSetArgument != null)
          {
            // The argument goes only into the first attribute of the first attribute section, and
            // it is dropped when the method has no section or the section has no attribute.
            AttributeSection attributeSection = methodDeclaration.AttributeSections.FirstOrDefault<AttributeSection>();
            if (attributeSection != null)
            {
              var attribute = attributeSection.Attributes.FirstOrDefault();
              if (attribute != null)
                attribute.Arguments.Add(charSetArgument);
            }
          }
        }
        return methodDeclaration;
      }
		}

		/// <summary>
		/// Returns the single matched node itself, after removing surrounding brackets from its
		/// value, so the identifier merges into its parent instead of gaining a wrapper.
		/// </summary>
		private class IdentifierTreeConstructionNode : TreeConstructionNodeBase
		{
      public override IAstNode CreateNode(IAstNodeMatchCollection matches)
      {
        // Any match count other than one gives null.
        if (matches != null && matches.Count == 1)
        {
          // This is used to merge the produced identifier node with the parent node
          IAstNode node = matches[0].Node;
          if (node != null)
          {
            if (!String.IsNullOrEmpty(node.Value))
            {
              // The leading and trailing brackets are stripped separately, so "[Name]" becomes
              // "Name", "[Name" becomes "Name", and a value without brackets is left as it is.
              if (node.Value.StartsWith("[", StringComparison.OrdinalIgnoreCase))
                node.Value = node.Value.Substring(1);
              if (node.Value.EndsWith("]", StringComparison.OrdinalIgnoreCase))
                node.Value = node.Value.Substring(0, node.Value.Length - 1);
            }

            return node;
          }
        }

        return null;
      }
		}

		/// <summary>
		/// Builds the if statement from its child and then moves its start offset.
		/// </summary>
		private class IfStatementTreeConstructionNode : ParentTreeConstructionNodeBase
		{
      public IfStatementTreeConstructionNode(ITreeConstructionNode ifStatementNode)
        : base(new ITreeConstructionNode[1]{ ifStatementNode })
      {
        if (ifStatementNode == null)
          throw new ArgumentNullException("ifStatementNode");
        this.ifStatementNode = ifStatementNode;
      }

      public override IAstNode CreateNode(IAstNodeMatchCollection matches)
      {
        // The start is set to the start of the whole match collection, whatever offset the child
        // gave it; a result that is not an IfStatement gives null.
        IfStatement node = this.ifStatementNode.CreateNode(matches) as IfStatement;
        if (node != null && matches != null)
          node.StartOffset = new int?(matches.StartOffset);
        return node;
      }

			ITreeConstructionNode ifStatementNode;
		}

		/// <summary>
		/// Builds a join operator and turns its list of key conditions into a left key and a right
		/// key.
		/// </summary>
		private class JoinQueryOperatorTreeConstructionNode : ParentTreeConstructionNodeBase
		{
      public JoinQueryOperatorTreeConstructionNode(ITreeConstructionNode node)
        : base(new ITreeConstructionNode[1]{ node })
      {
        // The node is not kept in a field, so CreateNode reads it back as the first entry of
        // Children.
        if (node == null)
          throw new ArgumentNullException(nameof (node));
      }

      public override IAstNode CreateNode(IAstNodeMatchCollection matches)
      {
        JoinQueryOperator joinNode = null;
        if (matches != null && this.Children.First<ITreeConstructionNode>().CreateNode(matches) is JoinQueryOperator joinQueryOperator)
        {
          joinNode = joinQueryOperator;
          // When several "conditions" matches exist, the last one is used, and without one the
          // join is returned with its key expressions left as the child produced them.
          IAstNodeMatch astNodeMatch = matches.LastOrDefault<IAstNodeMatch>(m => m.Label == "conditions");
          if (astNodeMatch != null)
          {
            InitializerExpression leftInitializer = new InitializerExpression();
            InitializerExpression rightInitializer = new InitializerExpression();
            // Both keys start as object creations with initializer lists, so several conditions
            // form composite keys that line up position by position.
            joinNode.LeftKeyExpression = new ObjectCreationExpression()
            {
              Initializer = leftInitializer
            };
            joinNode.RightKeyExpression = new ObjectCreationExpression()
            {
              Initializer = rightInitializer
            };
            IAstNode node = astNodeMatch.Node;
            if (node != null && node.HasChildren)
            {
              foreach (IAstNode child in node.Children)
              {
                // Only a condition with exactly two Expression children adds a pair: the first
                // child goes to the left list and the second to the right, and any other condition
                // is skipped.
                if (child != null && child.HasChildren && child.Children.Count == 2 && child.Children[0] is Expression leftKey && child.Children[1] is Expression rightKey)
                {
                  leftInitializer.Initializers.Add(leftKey);
                  rightInitializer.Initializers.Add(rightKey);
                }
              }
            }
            // A single pair is unwrapped. Example: conditions (x, y) give LeftKeyExpression x and
            // RightKeyExpression y, while two conditions leave object creations with two
            // initializers each, and zero leave them empty.
            if (leftInitializer.HasInitializers && leftInitializer.Initializers.Count == 1 && rightInitializer.HasInitializers && rightInitializer.Initializers.Count == 1)
            {
              joinNode.LeftKeyExpression = leftInitializer.Initializers[0];
              joinNode.RightKeyExpression = rightInitializer.Initializers[0];
            }
          }
        }
        return joinNode;
      }
		}

		/// <summary>
		/// Builds the declarator of a loop control variable and merges the object creation from the
		/// modifier child into it.
		/// </summary>
		private class LoopControlVariableTreeConstructionNode : ParentTreeConstructionNodeBase
		{
			ITreeConstructionNode declaratorNode;
			ITreeConstructionNode modifierNode;

      public LoopControlVariableTreeConstructionNode(
        ITreeConstructionNode declaratorNode,
        ITreeConstructionNode modifierNode)
        : base(new ITreeConstructionNode[2]
        {
          declaratorNode,
          modifierNode
        })
      {
        this.declaratorNode = declaratorNode != null ? declaratorNode : throw new ArgumentNullException(nameof (declaratorNode));
        this.modifierNode = modifierNode != null ? modifierNode : throw new ArgumentNullException(nameof (modifierNode));
      }

      public override IAstNode CreateNode(IAstNodeMatchCollection matches)
      {
        VariableDeclarator node = this.declaratorNode.CreateNode(matches) as VariableDeclarator;
        // The merge uses the shared helper of VariableDeclaratorTreeConstructionNode with null as
        // its second argument; a modifier result that is not an ObjectCreationExpression is passed
        // as null.
        if (node != null)
          VBGrammar.VariableDeclaratorTreeConstructionNode.Merge(node, null, this.modifierNode.CreateNode(matches) as ObjectCreationExpression);
        return node;
      }
		}

		private partial class MethodDeclarationTreeConstructionNode : ParentTreeConstructionNodeBase
		{
			/// <summary>
			/// Stays null when the one-argument constructor is used, and is set only by the
			/// two-argument constructor.
			/// </summary>
			ITreeConstructionNode clauseNode;
			ITreeConstructionNode methodDeclNode;

      /// <summary>
      /// Gives the base class only the declaration child, so Children then holds one entry, not
      /// two.
      /// </summary>
      public MethodDeclarationTreeConstructionNode(ITreeConstructionNode methodDeclNode)
        : base(new ITreeConstructionNode[1]{ methodDeclNode })
      {
        this.methodDeclNode = methodDeclNode != null ? methodDeclNode : throw new ArgumentNullException(nameof (methodDeclNode));
      }

      /// <summary>
      /// Both children are required, and either one being null throws after the base constructor
      /// has received them.
      /// </summary>
      public MethodDeclarationTreeConstructionNode(
        ITreeConstructionNode methodDeclNode,
        ITreeConstructionNode clauseNode)
        : base(new ITreeConstructionNode[2]
        {
          methodDeclNode,
          clauseNode
        })
      {
        this.methodDeclNode = methodDeclNode != null ? methodDeclNode : throw new ArgumentNullException(nameof (methodDeclNode));
        this.clauseNode = clauseNode != null ? clauseNode : throw new ArgumentNullException(nameof (clauseNode));
      }
		}
	}
}
