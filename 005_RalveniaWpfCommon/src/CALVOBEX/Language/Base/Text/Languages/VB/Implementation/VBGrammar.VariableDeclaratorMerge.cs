namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.VB.Implementation
{
    using ActiproSoftware.Text.Parsing.LLParser;
    using ActiproSoftware.Text.Parsing.LLParser.Implementation;
    using ActiproSoftware.Text.Parsing;
    using DotNet.Ast;
    using DotNet.Ast.Implementation;
    using DotNet.Implementation;
    using System;
    using System.Linq;

    /// <summary>
    /// Represents the Visual Basic grammar.
    /// </summary>
    public partial class VBGrammar : DotNetGrammarBase
    {
        /// <summary>
        /// Represents a tree construction node for merging <see cref="VariableDeclarator"/> nodes.
        /// </summary>
        private partial class VariableDeclaratorTreeConstructionNode : ParentTreeConstructionNodeBase
        {
            /// <summary>
            /// Merges the specified information into the target <see cref="VariableDeclarator"/> nodes.
            /// </summary>
            /// <param name="declaratorAstNode">The pending declarator node that exists in the declaration.</param>
            /// <param name="initializerAstNode">The node that contains the type and/or initializer to merge into all declarator nodes in the declaration.</param>
            /// <param name="modifierAstNode">An object creation node used as a local variable modifier (e.g. arrays, nullable).</param>
            internal static void Merge(VariableDeclarator declaratorAstNode, VariableDeclarator initializerAstNode, ObjectCreationExpression modifierAstNode)
            {
                if (declaratorAstNode == null)
                {
                    return;
                }

                // Int32.MinValue marks "no end offset known yet", so the Math.Max calls below only
                // ever extend the span and never shrink it.
                int endOffset = (declaratorAstNode.EndOffset.HasValue ? declaratorAstNode.EndOffset.Value : Int32.MinValue);

                if (initializerAstNode != null)
                {
                    // The shared type from the trailing "As" clause is combined with this
                    // declarator's own array or nullable modifier, so each declarator can end up
                    // with a different type.
                    declaratorAstNode.Type = MergeType(initializerAstNode.Type, modifierAstNode);
                    if (declaratorAstNode.Type != null)
                    {
                        if (declaratorAstNode.Type.EndOffset.HasValue)
                        {
                            endOffset = Math.Max(endOffset, declaratorAstNode.Type.EndOffset.Value);
                        }
                    }

                    // The initializer node is shared by reference across every declarator in the
                    // declaration.
                    declaratorAstNode.Initializer = initializerAstNode.Initializer;
                    // When there is no explicit type, a "New T" initializer supplies T; any other
                    // initializer leaves the type null.
                    if (declaratorAstNode.Type == null)
                    {
                        // Auto-infer type using initializer
                        var initializerCreationExpression = declaratorAstNode.Initializer as ObjectCreationExpression;
                        if (initializerCreationExpression != null)
                        {
                            declaratorAstNode.Type = initializerCreationExpression.Type;
                        }
                    }

                    if (declaratorAstNode.Initializer != null)
                    {
                        if (declaratorAstNode.Initializer.EndOffset.HasValue)
                        {
                            endOffset = Math.Max(endOffset, declaratorAstNode.Initializer.EndOffset.Value);
                        }
                    }
                }
                else if (modifierAstNode != null)
                {
                    // With no shared clause, only the declarator's own modifier shapes its type.
                    declaratorAstNode.Type = MergeType(declaratorAstNode.Type, modifierAstNode);
                    if (declaratorAstNode.Type != null)
                    {
                        if (declaratorAstNode.Type.EndOffset.HasValue)
                        {
                            endOffset = Math.Max(endOffset, declaratorAstNode.Type.EndOffset.Value);
                        }
                    }
                }

                // The end offset is only written when some span was found, and it never moves
                // earlier than the existing end.
                if (endOffset > Int32.MinValue)
                {
                    if (declaratorAstNode.EndOffset.HasValue)
                    {
                        declaratorAstNode.EndOffset = Math.Max(declaratorAstNode.EndOffset.Value, endOffset);
                    }
                    else
                    {
                        declaratorAstNode.EndOffset = endOffset;
                    }
                }
            }

            /// <summary>
            /// Merges the specified type and logical operator into a new type expression.
            /// </summary>
            /// <param name="typeAstNode">The type node to modify.</param>
            /// <param name="modifierAstNode">An object creation node used as a local variable modifier (e.g. arrays, nullable).</param>
            /// <returns>A new type expression, or <c>null</c> if the provided node and modifiers don't result in a new type.</returns>
            internal static QualifiedName MergeType(QualifiedName typeAstNode, ObjectCreationExpression modifierAstNode)
            {
                // The type is cloned so that one shared initializer node can be merged into
                // several declarators without their type expressions sharing one instance.
                typeAstNode = (typeAstNode != null ? typeAstNode.Clone() as QualifiedName : null);
                if (modifierAstNode != null)
                {
                    // A two-part name whose second identifier is "Nullable" wraps the base type;
                    // for example, with Integer as the base and a Nullable modifier, Integer
                    // becomes the type argument and the result is the modifier's type.
                    if (modifierAstNode.Type.HasIdentifiers &&
                        modifierAstNode.Type.Identifiers.Count == 2 &&
                        modifierAstNode.Type.Identifiers[1].Text == "Nullable")
                    {
                        // Move type into type argument
                        if (typeAstNode != null)
                        {
                            // This mutates the modifier's own type node, so the returned type is
                            // that node rather than a copy.
                            modifierAstNode.Type.Identifiers[1].TypeArguments.Add(typeAstNode);
                        }

                        typeAstNode = modifierAstNode.Type;
                    }
                    else if (modifierAstNode.Type.HasArrayRankSpecifiers)
                    {
                        // Array ranks from the modifier are appended after any ranks already on
                        // the cloned type, which keeps outer-to-inner order.
                        if (typeAstNode != null)
                        {
                            foreach (int rank in modifierAstNode.Type.ArrayRankSpecifiers)
                            {
                                typeAstNode.ArrayRankSpecifiers.Add(rank);
                            }
                        }
                        else
                        {
                            // With no base type, the modifier's array type is used as it stands.
                            typeAstNode = modifierAstNode.Type;
                        }
                    }
                }

                // This is null when both inputs are null, or when the modifier is neither Nullable
                // nor an array and no base type was given.
                return typeAstNode;
            }

            /// <summary>
            /// Performs an action when the node is being matched against a set of tokens.
            /// </summary>
            /// <param name="matches">A collection of nodes that are being populated from a match of a production rule.</param>
            /// <returns>An AST node to add, if any.</returns>
            public override IAstNode CreateNode(IAstNodeMatchCollection matches)
            {
                // Child declarators are only produced when at least one name was matched; an empty
                // or null result is returned unchanged.
                IAstNode result = this.declaratorsNode.CreateNode(matches);
                if ((result != null) && (result.HasChildren))
                {
                    // Check for initializer to append to each child
                    var initializerNode = this.initializerNode.CreateNode(matches) as VariableDeclarator;
                    if (initializerNode != null)
                    {
                        foreach (IAstNode childResult in result.Children)
                        {
                            var declarator = childResult as VariableDeclarator;
                            if (declarator != null)
                            {
                                // Each declarator's existing Initializer holds its name-level
                                // modifier, such as an array bound or nullable marker, captured as
                                // an object creation node; Merge then replaces it with the shared
                                // initializer.
                                Merge(declarator, initializerNode, declarator.Initializer as ObjectCreationExpression);
                            }
                        }
                    }
                    else
                    {
                        foreach (IAstNode childResult in result.Children)
                        {
                            var declarator = childResult as VariableDeclarator;
                            if (declarator != null)
                            {
                                // Without a shared clause the modifier is consumed to form the
                                // type and then cleared, so it is not left looking like a real
                                // initializer.
                                Merge(declarator, null, declarator.Initializer as ObjectCreationExpression);
                                declarator.Initializer = null;
                            }
                        }
                    }
                }

                return result;
            }
        }
    }
}
