namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.VB.Implementation {
	using System;
	using System.Linq;
	using ActiproSoftware.Text.Parsing.LLParser.Implementation;
	using ActiproSoftware.Text.Parsing.Implementation;
	using ActiproSoftware.Text.Parsing.LLParser;
	using ActiproSoftware.Text.Parsing;
	using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation;
	using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast;
	using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Implementation;
	using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet;

	/// <summary>
	/// A concrete <see cref="LLGrammar"/> that defines a grammar for VB.
	/// </summary>
	public partial class VBGrammar : DotNetGrammarBase {

		/// <summary>
		/// A tree construction node that creates constructed method declarations with handles and implements clauses.
		/// </summary>
		private partial class MethodDeclarationTreeConstructionNode : ParentTreeConstructionNodeBase {

			/// <summary>
			/// Creates the tree node.
			/// </summary>
			/// <param name="matches">The node matches to use.  This can be <see langword="null"/>.</param>
			/// <returns>A tree node.</returns>
			/// <remarks>If the method is called by a <see cref="LLTreeConstructor"/>, the <paramref name="matches"/>
			/// collection will include the direct descendants of the node being created.</remarks>
			public override IAstNode CreateNode(IAstNodeMatchCollection matches) {
				// A null is returned when the built node is not a MethodDeclaration.
				MethodDeclaration methodDecl = this.methodDeclNode.CreateNode(matches) as MethodDeclaration;
				if (methodDecl != null) {

					// The clause node is optional. Without one, the method declaration is returned
					// as built.
					IAstNode clauseNode = this.clauseNode?.CreateNode(matches);
					if ((clauseNode != null) && clauseNode.HasChildren) {
						// The clause's Value selects which list is filled. Any other value adds
						// nothing, and children that are not QualifiedName are skipped.
						switch (clauseNode.Value) {
							case "HandlesClause":
								foreach (IAstNode handleNode in clauseNode.Children) {
									QualifiedName handleName = handleNode as QualifiedName;
									if (handleName != null)
										methodDecl.Handles.Add(handleName);
								}
								break;
							case "ImplementsClause":
								foreach (IAstNode interfaceNode in clauseNode.Children) {
									QualifiedName interfaceName = interfaceNode as QualifiedName;
									if (interfaceName != null)
										methodDecl.Implements.Add(interfaceName);
								}
								break;
						}
					}
				}
				
				return methodDecl;
			}
		}

		/// <summary>
		/// A tree construction node that creates constructed nodes for native types.
		/// </summary>
		private class NativeTypeTreeConstructionNode : TreeConstructionNodeBase {

			private string typeName;

			/// <summary>
			/// Creates the tree node.
			/// </summary>
			/// <param name="matches">The node matches to use.  This can be <see langword="null"/>.</param>
			/// <returns>A tree node.</returns>
			/// <remarks>If the method is called by a <see cref="LLTreeConstructor"/>, the <paramref name="matches"/>
			/// collection will include the direct descendants of the node being created.</remarks>
			public override IAstNode CreateNode(IAstNodeMatchCollection matches) {
				// Exactly one match, the keyword token, is expected. Its span becomes the span of
				// the name.
				if ((matches != null) && (matches.Count == 1)) {
					IAstNode node = matches[0].Node;
					if (node != null) {
						// A dotted name is split into one identifier per segment, so
						// "System.Int32" gives the two identifiers System and Int32 under a global
						// qualifier.
						string[] typeNames = this.typeName.Split(new char[] { '.' });
						QualifiedName qualifiedName = new QualifiedName() {
							StartOffset = node.StartOffset,
							EndOffset = node.EndOffset,
							IsGlobal = true
						};

						foreach (string typeName in typeNames)
							qualifiedName.Identifiers.Add(new SimpleName() { Text = typeName });

						return qualifiedName;
					}
				}

				return null;
			}

			/// <summary>
			/// Initializes a new instance.
			/// </summary>
			/// <param name="typeName">The name of a specific type to create.</param>
			/// <exception cref="ArgumentNullException">The <paramref name="typeName"/> is a <see langword="null"/> reference.</exception>
			/// <exception cref="ArgumentNullException">The <paramref name="typeName"/> is empty.</exception>
			public NativeTypeTreeConstructionNode(string typeName) {
				// An empty name is rejected in the same way as null, using ArgumentNullException.
				if (string.IsNullOrEmpty(typeName))
					throw new ArgumentNullException("typeName");

				this.typeName = typeName;
			}
		}

		/// <summary>
		/// A tree construction node that creates a constructed new object creation expression, taking into account the expression type.
		/// </summary>
		private class NewObjectCreationExpressionTreeConstructionNode : ParentTreeConstructionNodeBase {

			private ITreeConstructionNode expressionNode;
			private ITreeConstructionNode typeNode;

			/// <summary>
			/// Creates the tree node.
			/// </summary>
			/// <param name="matches">The node matches to use.  This can be <see langword="null"/>.</param>
			/// <returns>A tree node.</returns>
			/// <remarks>If the method is called by a <see cref="LLTreeConstructor"/>, the <paramref name="matches"/>
			/// collection will include the direct descendants of the node being created.</remarks>
			public override IAstNode CreateNode(IAstNodeMatchCollection matches) {
				ObjectCreationExpression newExpression = this.expressionNode.CreateNode(matches) as ObjectCreationExpression;
				if (newExpression != null) {
					QualifiedName type = this.typeNode.CreateNode(matches) as QualifiedName;
					if (type != null) {
						// The rank specifiers must be copied before Type is replaced on the next
						// step, because the replacement type does not carry them. Each specifier
						// is appended in its original order.
						if (newExpression.Type != null && newExpression.Type.HasArrayRankSpecifiers) {
							// Copy any array rank specifiers so the array creation expression is fully-formed.
							foreach (int arrayRankSpecifier in newExpression.Type.ArrayRankSpecifiers)
								type.ArrayRankSpecifiers.Add(arrayRankSpecifier);	// Transfer array rank specifier from new expression type
						}
						
						// When the type node does not yield a QualifiedName, the expression keeps
						// its original type.
						newExpression.Type = type;	// Use the type from the general qualified name node construction
					}

					return newExpression;
				}
				else if (matches != null)
					// As a fallback, create a new object creation node with at least the type
					return new ObjectCreationExpression() {
						StartOffset = matches.StartOffset,
						EndOffset = matches.EndOffset,
						Type = this.typeNode.CreateNode(matches) as QualifiedName
					};

				return null;
			}

			/// <summary>
			/// Initializes a new instance.
			/// </summary>
			/// <param name="typeNode">The <see cref="ITreeConstructionNode"/> containing the new object type node declaration.</param>
			/// <param name="expressionNode">The <see cref="ITreeConstructionNode"/> containing the new object expression node declaration.</param>
			/// <exception cref="ArgumentNullException">The <paramref name="typeNode"/> is a <see langword="null"/> reference (<c>Nothing</c> in Visual Basic).</exception>
			/// <exception cref="ArgumentNullException">The <paramref name="expressionNode"/> is a <see langword="null"/> reference (<c>Nothing</c> in Visual Basic).</exception>
			public NewObjectCreationExpressionTreeConstructionNode(ITreeConstructionNode typeNode, ITreeConstructionNode expressionNode)
				 : base(new ITreeConstructionNode[] { typeNode, expressionNode }) {
				// Both nodes are also passed to the base as children before these checks run.
				if (typeNode == null)
					throw new ArgumentNullException("typeNode");
				if (expressionNode == null)
					throw new ArgumentNullException("expressionNode");

				this.typeNode = typeNode;
				this.expressionNode = expressionNode;
			}
		}

		/// <summary>
		/// A tree construction node that creates constructed nodes for non-array types.
		/// </summary>
		private class NonArrayTypeTreeConstructionNode : TreeConstructionNodeBase {

			/// <summary>
			/// Creates the tree node.
			/// </summary>
			/// <param name="matches">The node matches to use.  This can be <see langword="null"/>.</param>
			/// <returns>A tree node.</returns>
			/// <remarks>If the method is called by a <see cref="LLTreeConstructor"/>, the <paramref name="matches"/>
			/// collection will include the direct descendants of the node being created.</remarks>
			public override IAstNode CreateNode(IAstNodeMatchCollection matches) {
				// Exactly two matches are required: the type and the optional "?" slot. Any other
				// count yields null.
				if ((matches != null) && (matches.Count == 2)) {
					QualifiedName typeNode = matches[0].Node as QualifiedName;
					if (typeNode != null) {
						IAstNode qMarkNode = matches[1].Node;
						// A trailing "?" turns T into global System.Nullable(Of T). The span runs
						// from the type's start to the end of the "?". If the second match is
						// anything else, the type is returned unchanged.
						if ((qMarkNode != null) && (qMarkNode.Value == "?")) {
							QualifiedName nullableName = new QualifiedName() {
								StartOffset = typeNode.StartOffset,
								EndOffset = qMarkNode.EndOffset,
								IsGlobal = true
							};

							nullableName.Identifiers.Add(new SimpleName() { Text = "System" });
							SimpleName nullableTypeName = new SimpleName() { Text = "Nullable" };
							nullableTypeName.TypeArguments.Add(typeNode);
							nullableName.Identifiers.Add(nullableTypeName);

							return nullableName;
						}
					}
					
					return typeNode;
				}

				return null;
			}
		}

		/// <summary>
		/// A tree construction node that creates constructed parameter declarations with names.
		/// </summary>
		private class ParameterTreeConstructionNode : ParentTreeConstructionNodeBase {

			private ITreeConstructionNode parameterDeclNode;
			private ITreeConstructionNode identifierNode;

			/// <summary>
			/// Creates the tree node.
			/// </summary>
			/// <param name="matches">The node matches to use.  This can be <see langword="null"/>.</param>
			/// <returns>A tree node.</returns>
			/// <remarks>If the method is called by a <see cref="LLTreeConstructor"/>, the <paramref name="matches"/>
			/// collection will include the direct descendants of the node being created.</remarks>
			public override IAstNode CreateNode(IAstNodeMatchCollection matches) {
				// A null is returned when the built node is not a ParameterDeclaration.
				ParameterDeclaration paramDecl = this.parameterDeclNode.CreateNode(matches) as ParameterDeclaration;
				if (paramDecl != null) {
					IAstNode identNode = this.identifierNode.CreateNode(matches);
					// The first child is taken as the name. An optional second child, when it is
					// an ObjectCreationExpression, is merged into the declared type, for example
					// by adding array bounds written after the name.
					if ((identNode != null) && identNode.HasChildren && (identNode.Children.Count > 0)) {
						paramDecl.Name = identNode.Children[0] as SimpleName;

						if (identNode.Children.Count > 1)
							paramDecl.Type = VariableDeclaratorTreeConstructionNode.MergeType(paramDecl.Type, identNode.Children[1] as ObjectCreationExpression);
					}
				}

				return paramDecl;
			}
			
			/// <summary>
			/// Initializes a new instance.
			/// </summary>
			/// <param name="parameterDeclNode">The <see cref="ITreeConstructionNode"/> containing the parameter declaration node declaration.</param>
			/// <param name="identifierNode">The <see cref="ITreeConstructionNode"/> containing the identifier node declaration.</param>
			/// <exception cref="ArgumentNullException">The <paramref name="parameterDeclNode"/> is a <see langword="null"/> reference (<c>Nothing</c> in Visual Basic).</exception>
			/// <exception cref="ArgumentNullException">The <paramref name="identifierNode"/> is a <see langword="null"/> reference (<c>Nothing</c> in Visual Basic).</exception>
			public ParameterTreeConstructionNode(ITreeConstructionNode parameterDeclNode, ITreeConstructionNode identifierNode)
				 : base(new ITreeConstructionNode[] { parameterDeclNode, identifierNode }) {
				if (parameterDeclNode == null)
					throw new ArgumentNullException("parameterDeclNode");
				if (identifierNode == null)
					throw new ArgumentNullException("identifierNode");

				this.parameterDeclNode = parameterDeclNode;
				this.identifierNode = identifierNode;
			}
		}

		/// <summary>
		/// A tree construction node that turns an expression into a parenthesized expression.
		/// </summary>
		private class ParenthesizedExpressionTreeConstructionNode : ParentTreeConstructionNodeBase {

			/// <summary>
			/// Creates the tree node.
			/// </summary>
			/// <param name="matches">The node matches to use.  This can be <see langword="null"/>.</param>
			/// <returns>A tree node.</returns>
			/// <remarks>If the method is called by a <see cref="LLTreeConstructor"/>, the <paramref name="matches"/>
			/// collection will include the direct descendants of the node being created.</remarks>
			public override IAstNode CreateNode(IAstNodeMatchCollection matches) {
				ITreeConstructionNode childNode = this.Children.FirstOrDefault();
				if (childNode != null) {
					// If the child does not produce a ParenthesizedExpression, this method returns
					// null rather than the child's node.
					ParenthesizedExpression expr = childNode.CreateNode(matches) as ParenthesizedExpression;
					if (expr != null) {
						// The last match labelled "decls" wins. When it has no children, the
						// expression stays a plain parenthesized expression.
						IAstNodeMatch declsMatch = matches.LastOrDefault(m => m.Label == "decls");
						if (declsMatch != null && declsMatch.Node.Children.Any()) {
							TupleLiteralDeclaration tupleLiteralDecl = new TupleLiteralDeclaration() {
								StartOffset = expr.StartOffset,
								EndOffset = expr.EndOffset,
							};

							// The parenthesized inner expression becomes the first tuple element.
							// The declarators from "decls" follow it in source order, so (x, y)
							// produces two declarators with x first.
							tupleLiteralDecl.Declarators.Add(new TupleLiteralDeclarator() { Initializer = expr.ChildExpression });

							foreach (IAstNode declNode in declsMatch.Node.Children) {
								TupleLiteralDeclarator tupleLiteralDeclarator = declNode as TupleLiteralDeclarator;
								// Children that are not TupleLiteralDeclarator nodes are dropped.
								if (tupleLiteralDeclarator != null)
									tupleLiteralDecl.Declarators.Add(tupleLiteralDeclarator);
							}

							return tupleLiteralDecl;
						}

						return expr;
					}
				}

				return null;
			}
			
			/// <summary>
			/// Initializes a new instance.
			/// </summary>
			/// <param name="childNode">The child <see cref="ITreeConstructionNode"/> containing the primary expression.</param>
			public ParenthesizedExpressionTreeConstructionNode(ITreeConstructionNode childNode)
				 : base(new ITreeConstructionNode[] { childNode }) {
			}
		}

		/// <summary>
		/// A tree construction node that combines primary expressions.
		/// </summary>
		private class PrimaryExpressionTreeConstructionNode : TreeConstructionNodeBase {

			/// <summary>
			/// Creates the tree node.
			/// </summary>
			/// <param name="matches">The node matches to use.  This can be <see langword="null"/>.</param>
			/// <returns>A tree node.</returns>
			/// <remarks>If the method is called by a <see cref="LLTreeConstructor"/>, the <paramref name="matches"/>
			/// collection will include the direct descendants of the node being created.</remarks>
			public override IAstNode CreateNode(IAstNodeMatchCollection matches) {
				// Exactly two matches are expected: the primary expression and the chain
				// container. Any other count yields null.
				if ((matches != null) && (matches.Count == 2)) {
					Expression primaryExpression = matches[0].Node as Expression;
					// Children that are neither MemberAccess nor InvocationExpression are skipped
					// without breaking the chain.
					if (matches[1].Node.HasChildren) {
						foreach (IAstNode expression in matches[1].Node.Children) {
							MemberAccess member = expression as MemberAccess;
							if (member != null) {
								// Each element of the chain becomes the target of the next one.
								// For a.b().c(), the chain runs a, then .b, then (), then .c, then
								// (). Each step wraps the expression built so far, so the value
								// returned is the outermost node.
								member.TargetExpression = primaryExpression;
								if (primaryExpression != null) {
									// The start offset is widened to cover the whole chain so far.
									// If a starts at 0 and .b starts at 1, the member access ends
									// up starting at 0. The end offset is left as it is.
									if (primaryExpression.StartOffset.HasValue) {
										if (member.StartOffset.HasValue)
											member.StartOffset = Math.Min(member.StartOffset.Value, primaryExpression.StartOffset.Value);
										else
											member.StartOffset = primaryExpression.StartOffset.Value;
									}
								}
								
								// The member access becomes the target of the next chain element.
								primaryExpression = member;
							}
							else {
								// Support chaining a.b().c()
								InvocationExpression invocation = expression as InvocationExpression;
								if (invocation != null) {
									// Invocations are linked the same way as member access, so a
									// call can follow a call. The span rule is the same: the start
									// is the minimum of the two starts.
									invocation.TargetExpression = primaryExpression;
									if (primaryExpression != null) {
										if (primaryExpression.StartOffset.HasValue) {
											if (invocation.StartOffset.HasValue)
												invocation.StartOffset = Math.Min(invocation.StartOffset.Value, primaryExpression.StartOffset.Value);
											else
												invocation.StartOffset = primaryExpression.StartOffset.Value;
										}
									}
									
									primaryExpression = invocation;
								}
							}
						}
					}
					
					return primaryExpression;
				}

				return null;
			}
		}

		/// <summary>
		/// A tree construction node that creates constructed redim clauses with names.
		/// </summary>
		private class RedimClauseTreeConstructionNode : ParentTreeConstructionNodeBase {

			private ITreeConstructionNode modifierNode;
			private ITreeConstructionNode variableNameNode;

			/// <summary>
			/// Creates the tree node.
			/// </summary>
			/// <param name="matches">The node matches to use.  This can be <see langword="null"/>.</param>
			/// <returns>A tree node.</returns>
			/// <remarks>If the method is called by a <see cref="LLTreeConstructor"/>, the <paramref name="matches"/>
			/// collection will include the direct descendants of the node being created.</remarks>
			public override IAstNode CreateNode(IAstNodeMatchCollection matches) {
				if (matches != null) {
					// A clause is built whenever matches is not null, even if the variable name or
					// the modifier fail to build.
					ArrayReallocateClause redimClause = new ArrayReallocateClause() {
						StartOffset = matches.StartOffset,
						EndOffset = matches.EndOffset,
						VariableName = this.variableNameNode.CreateNode(matches) as Expression
					};

					// The modifier's object creation supplies the ReDim bounds. Its arguments
					// become the clause arguments, and null arguments or null expressions are
					// skipped.
					ObjectCreationExpression objectCreation = this.modifierNode.CreateNode(matches) as ObjectCreationExpression;
					if (objectCreation != null) {
						if (objectCreation.HasArguments) {
							foreach (Argument argument in objectCreation.Arguments) {
								if (argument != null && argument.Expression != null)
									redimClause.Arguments.Add(argument.Expression);
							}
						}

						// Rank specifiers are copied in order, so a ReDim over two dimensions
						// keeps both ranks.
						if (objectCreation.Type != null && objectCreation.Type.HasArrayRankSpecifiers) {
							foreach (int arrayRankSpecifier in objectCreation.Type.ArrayRankSpecifiers)
								redimClause.ArrayRankSpecifiers.Add(arrayRankSpecifier);
						}
					}

					return redimClause;
				}

				return null;
			}
			
			/// <summary>
			/// Initializes a new instance.
			/// </summary>
			/// <param name="variableNameNode">The <see cref="ITreeConstructionNode"/> containing the variable name node declaration.</param>
			/// <param name="modifierNode">The <see cref="ITreeConstructionNode"/> containing the modifier node declaration.</param>
			/// <exception cref="ArgumentNullException">The <paramref name="variableNameNode"/> is a <see langword="null"/> reference (<c>Nothing</c> in Visual Basic).</exception>
			/// <exception cref="ArgumentNullException">The <paramref name="modifierNode"/> is a <see langword="null"/> reference (<c>Nothing</c> in Visual Basic).</exception>
			public RedimClauseTreeConstructionNode(ITreeConstructionNode variableNameNode, ITreeConstructionNode modifierNode)
				: base(new ITreeConstructionNode[] { variableNameNode, modifierNode }) {

					if (variableNameNode == null)
						throw new ArgumentNullException("variableNameNode");
					if (modifierNode == null)
						throw new ArgumentNullException("modifierNode");

					this.variableNameNode = variableNameNode;
					this.modifierNode = modifierNode;
			}
		}

		/// <summary>
		/// Represents a tree construction node that creates a constructed node for tuple types.
		/// </summary>
		private class TupleTypeTreeConstructionNode : TreeConstructionNodeBase {

			/// <summary>
			/// Creates the tree node.
			/// </summary>
			/// <param name="matches">The node matches to use.  This can be <see langword="null"/>.</param>
			/// <returns>A tree node.</returns>
			/// <remarks>If the method is called by a <see cref="LLTreeConstructor"/>, the <paramref name="matches"/>
			/// collection will include the direct descendants of the node being created.</remarks>
			public override IAstNode CreateNode(IAstNodeMatchCollection matches) {
				IAstNodeMatch declsMatch = matches.LastOrDefault(m => m.Label == "decls");
				if (declsMatch != null && declsMatch.Node != null) {
					// The result is always a global System.ValueTuple name spanning the "decls"
					// node. Its type arguments follow the declarator order.
					QualifiedName qualifiedName = new QualifiedName() {
						StartOffset = declsMatch.Node.StartOffset,
						EndOffset = declsMatch.Node.EndOffset,
						IsGlobal = true
					};

					qualifiedName.Identifiers.Add(new SimpleName() { Text = "System" });

					SimpleName typeNameIdentifier = new SimpleName() { Text = "ValueTuple" };
					qualifiedName.Identifiers.Add(typeNameIdentifier);

					if (declsMatch.Node.HasChildren) {
						foreach (IAstNode declarationNode in declsMatch.Node.Children) {
							VariableDeclarator variableDeclarator = declarationNode as VariableDeclarator;
							// Declarators without a type are skipped, so they add no type argument
							// to ValueTuple.
							if (variableDeclarator != null && variableDeclarator.Type != null) {
								QualifiedName qname = variableDeclarator.Type;
								// This sets ElementName on the declarator's own type instance,
								// which is then used as the type argument. An unnamed element gets
								// a null ElementName.
								qname.ElementName = variableDeclarator.Name != null ? variableDeclarator.Name.Text : null;
								typeNameIdentifier.TypeArguments.Add(qname);
							}
						}
					}

					return qualifiedName;
				}

				return null;
			}
		}

		/// <summary>
		/// A tree construction node that turns an expression that potentially includes a Type Of expression into a Type Of Is expression.
		/// </summary>
		private class TypeOfIsExpressionTreeConstructionNode : ParentTreeConstructionNodeBase {

			/// <summary>
			/// Creates the tree node.
			/// </summary>
			/// <param name="matches">The node matches to use.  This can be <see langword="null"/>.</param>
			/// <returns>A tree node.</returns>
			/// <remarks>If the method is called by a <see cref="LLTreeConstructor"/>, the <paramref name="matches"/>
			/// collection will include the direct descendants of the node being created.</remarks>
			public override IAstNode CreateNode(IAstNodeMatchCollection matches) {
				ITreeConstructionNode childNode = this.Children.FirstOrDefault();
				if (childNode != null) {
					Expression expr = childNode.CreateNode(matches) as Expression;
					if (expr != null) {
						// The first match labelled "operator" decides. When there is none, the
						// expression is returned unwrapped.
						string opKind = matches.FirstOrDefault(m => m.Label == "operator")?.Node?.Value;
						// Only the "IsNot" operator text causes wrapping. The negation node has
						// the same span as the inner expression, so "IsNot" reads as Not (TypeOf
						// ... Is ...).
						if (opKind == "IsNot") {
							expr = new UnaryOperatorExpression() {
								StartOffset = expr.StartOffset,
								EndOffset = expr.EndOffset,
								ChildExpression = expr,
								Operator = OperatorKind.Negation,
							};
						}
					}
					
					return expr;
				}

				return null;
			}
			
			/// <summary>
			/// Initializes a new instance.
			/// </summary>
			/// <param name="childNode">The child <see cref="ITreeConstructionNode"/> containing the unary expression.</param>
			public TypeOfIsExpressionTreeConstructionNode(ITreeConstructionNode childNode)
				 : base(new ITreeConstructionNode[] { childNode }) {
			}
		}

		/// <summary>
		/// Represents a tree construction node that creates an ordered list of type arity.
		/// </summary>
		private class TypeArityListTreeConstructionNode : TreeConstructionNodeBase {

			/// <summary>
			/// Creates the tree node.
			/// </summary>
			/// <param name="matches">The node matches to use.  This can be <see langword="null"/>.</param>
			/// <returns>A tree node.</returns>
			/// <remarks>If the method is called by a <see cref="LLTreeConstructor"/>, the <paramref name="matches"/>
			/// collection will include the direct descendants of the node being created.</remarks>
			public override IAstNode CreateNode(IAstNodeMatchCollection matches) {
				// Set the base of the list to QualifiedName
				DefaultAstNode list = new DefaultAstNode() { Value = "TypeArityList" };
				// The base entry is always added, so the list has at least one QualifiedName even
				// when matches is null or there is no "dims" match.
				list.Children.Add(new QualifiedName());

				if (matches != null) {
					IAstNodeMatch dimsMatch = matches.Where(m => m.Label == "dims").FirstOrDefault();
					if (dimsMatch != null && dimsMatch.Node != null && dimsMatch.Node.HasChildren) {
						// One extra entry is added per child of the "dims" match, on top of the
						// base entry, so two dims children give three QualifiedName entries. All
						// entries are identical, so counting down instead of up has no effect on
						// the result.
						for (int i = dimsMatch.Node.Children.Count - 1; i >= 0; i--)
							list.Children.Add(new QualifiedName());
					}
				}

				return list;
			}
		}

		/// <summary>
		/// Represents a tree construction node that creates a constructed node for type parameters.
		/// </summary>
		private class TypeParameterTreeConstructionNode : ParentTreeConstructionNodeBase {

			private ITreeConstructionNode typeParameterNode;

			/// <summary>
			/// The parse label applied to the class constraint.
			/// </summary>
			public const string ClassConstraint = "__class";

			/// <summary>
			/// The parse label applied to the ctor constraint.
			/// </summary>
			public const string ConstructorConstraint = "__new";

			/// <summary>
			/// The parse label applied to the structure constraint.
			/// </summary>
			public const string StructureConstraint = "__structure";

			/// <summary>
			/// Creates the tree node.
			/// </summary>
			/// <param name="matches">The node matches to use.  This can be <see langword="null"/>.</param>
			/// <returns>A tree node.</returns>
			/// <remarks>If the method is called by a <see cref="LLTreeConstructor"/>, the <paramref name="matches"/>
			/// collection will include the direct descendants of the node being created.</remarks>
			public override IAstNode CreateNode(IAstNodeMatchCollection matches) {
				TypeParameter typeParam = this.typeParameterNode.CreateNode(matches) as TypeParameter;

				if ((typeParam != null) && (matches != null)) {
					// The last match labelled "constraints" is the one used.
					IAstNodeMatch constraints = matches.LastOrDefault(m => m.Label == "constraints");
					if ((constraints != null) && constraints.Node.HasChildren) {
						foreach (IAstNode child in constraints.Node.Children) {
							// Type constraints are added in source order. Several of them can
							// coexist with the keyword constraints.
							QualifiedName typeConstraint = child as QualifiedName;
							if (typeConstraint != null)
								typeParam.TypeConstraints.Add(typeConstraint);
							else if (child != null) {
								// Constraint labels other than the three known constants are
								// ignored.
								switch (child.Value) {
									case ClassConstraint:
										typeParam.HasReferenceTypeConstraint = true;
										break;
									case ConstructorConstraint:
										typeParam.HasDefaultConstructorConstraint = true;
										break;
									case StructureConstraint:
										typeParam.HasNotNullableValueTypeConstraint = true;
										break;
								}
							}
						}
					}
				}

				return typeParam;
			}
			
			/// <summary>
			/// Initializes a new instance.
			/// </summary>
			/// <param name="typeParameterNode">The <see cref="ITreeConstructionNode"/> containing the type parameter declaration node declaration.</param>
			/// <exception cref="ArgumentNullException">The <paramref name="typeParameterNode"/> is a <see langword="null"/> reference (<c>Nothing</c> in Visual Basic).</exception>
			public TypeParameterTreeConstructionNode(ITreeConstructionNode typeParameterNode)
				 : base(new ITreeConstructionNode[] { typeParameterNode }) {
				if (typeParameterNode == null)
					throw new ArgumentNullException("typeParameterNode");

				this.typeParameterNode = typeParameterNode;
			}
		}

		/// <summary>
		/// A tree construction node that creates constructed variable declarators with types.
		/// </summary>
		private partial class VariableDeclaratorTreeConstructionNode : ParentTreeConstructionNodeBase {

			private ITreeConstructionNode declaratorsNode;
			private ITreeConstructionNode initializerNode;

			/// <summary>
			/// Initializes a new instance.
			/// </summary>
			/// <param name="declaratorsNode">The <see cref="ITreeConstructionNode"/> containing the variable declarators node declaration.</param>
			/// <param name="initializerNode">The <see cref="ITreeConstructionNode"/> containing the initializer node declaration.</param>
			/// <exception cref="ArgumentNullException">The <paramref name="declaratorsNode"/> is a <see langword="null"/> reference (<c>Nothing</c> in Visual Basic).</exception>
			/// <exception cref="ArgumentNullException">The <paramref name="initializerNode"/> is a <see langword="null"/> reference (<c>Nothing</c> in Visual Basic).</exception>
			public VariableDeclaratorTreeConstructionNode(ITreeConstructionNode declaratorsNode, ITreeConstructionNode initializerNode)
				 : base(new ITreeConstructionNode[] { declaratorsNode, initializerNode }) {
				if (declaratorsNode == null)
					throw new ArgumentNullException("declaratorsNode");
				if (initializerNode == null)
					throw new ArgumentNullException("initializerNode");

				this.declaratorsNode = declaratorsNode;
				this.initializerNode = initializerNode;
			}
		}
	}
}
