/*
 * Gathers the local variables and query range variables that are visible at a point inside a
 * member body, and adds each one to a resolver result set as a typed variable result.
 * CollectDefinitionsInAstStatements walks the statement list of a body up to the current node or
 * an end offset. It adds local declarations directly and hands every statement to
 * CollectDefinitionsInAstNestedExpression, which descends only into the expression shapes that can
 * introduce variables: out-argument declarations, declaration patterns and var patterns. Query
 * expressions are walked clause by clause, and select and group clauses clear the result set so
 * that only the names they introduce remain. All paths end in AppendVariableResolverResult or
 * AppendRangeVariableResolverResult, which work out a type and fall back to Object.
 * CreateContainingTypeMemberDefinition supplies the declaringMember that these methods attach to
 * each variable.
 */
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation;
using SimpleName = Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.SimpleName;
using ActiproSoftware.Text.Parsing;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Resolution.Implementation {
	/// <summary>
	/// Represents the base class of a name/type resolver.
	/// </summary>
	internal abstract partial class ResolverBase : IResolver {

		/// <summary>
		/// Collects locally declared variable definitions from an expression contained in an AST node.
		/// </summary>
		/// <param name="scopeManager">The scope manager.</param>
		/// <param name="resultSet">The result set into which results will be added.</param>
		/// <param name="declaringMember">The member in which the definitions are declared.</param>
		/// <param name="astNode">The current AST node being checked.</param>
		private void CollectDefinitionsInAstNestedExpression(ResolverScopeManager scopeManager, IResolverResultSet resultSet, ITypeMemberDefinition declaringMember, IAstNode astNode) {
			// A null node adds nothing. The recursive calls below depend on this, because child
			// expressions such as an initializer or a right-hand side may be absent.
			if (astNode != null) {

				// Dispatches on the node Id and then casts, so a node whose cast fails adds
				// nothing. Node kinds not listed here are not searched, so declarations nested
				// under them are not found.
				switch (astNode.Id) {

					// AssignmentExpression
					case 10009: {
							// Only the right-hand side is searched. The assigned target on the
							// left is not visited.
							var assignmentExpression = astNode as AssignmentExpression;
							if (assignmentExpression != null)
								CollectDefinitionsInAstNestedExpression(scopeManager, resultSet, declaringMember, assignmentExpression.RightExpression);
							break;
						}

					// AwaitExpression
					case 10013: {
							var awaitExpression = astNode as AwaitExpression;
							if (awaitExpression != null)
								CollectDefinitionsInAstNestedExpression(scopeManager, resultSet, declaringMember, awaitExpression.ChildExpression);
							break;
						}

					// BinaryOperatorExpression
					case 10014: {
							// Both operands are visited, left before right, so variables declared
							// in the left operand enter the result set first.
							var binaryOperatorExpression = astNode as BinaryOperatorExpression;
							if (binaryOperatorExpression != null) {
								CollectDefinitionsInAstNestedExpression(scopeManager, resultSet, declaringMember, binaryOperatorExpression.LeftExpression);
								CollectDefinitionsInAstNestedExpression(scopeManager, resultSet, declaringMember, binaryOperatorExpression.RightExpression);
							}
							break;
						}

					// ConditionalExpression
					case 10025: {
							// Only the two branch expressions are visited here.
							var conditionalExpression = astNode as ConditionalExpression;
							if (conditionalExpression != null) {
								CollectDefinitionsInAstNestedExpression(scopeManager, resultSet, declaringMember, conditionalExpression.TrueExpression);
								CollectDefinitionsInAstNestedExpression(scopeManager, resultSet, declaringMember, conditionalExpression.FalseExpression);
							}
							break;
						}

					// DeclarationPattern
					case 10030: {
							// Handles a pattern such as "T x". Only a single-variable designation
							// produces a result.
							var declarationPattern = astNode as DeclarationPattern;
							if (declarationPattern != null) {
								var singleVariableDesignation = declarationPattern.Designation as SingleVariableDesignation;
								if (singleVariableDesignation != null) {
									// Builds a declarator that spans the whole pattern and carries
									// the pattern's declared type. AppendVariableResolverResult
									// therefore types the variable from that type rather than from
									// an initializer.
									var variableDeclarator = new VariableDeclarator() {
										StartOffset = declarationPattern.StartOffset,
										EndOffset = declarationPattern.EndOffset,
										Parent = declarationPattern,
										Name = singleVariableDesignation.Name,
										Type = declarationPattern.Type,
									};
									this.AppendVariableResolverResult(scopeManager, resultSet, declaringMember, variableDeclarator);
								}
							}
							break;
						}

					// ExpressionStatement
					case 10048: {
							var expressionStatement = astNode as ExpressionStatement;
							if (expressionStatement != null)
								CollectDefinitionsInAstNestedExpression(scopeManager, resultSet, declaringMember, expressionStatement.Expression);
							break;
						}

					// IfStatement
					case 10060: {
							// Only the condition is searched, which finds "is" patterns and out
							// declarations in it. The branch statements are not visited by this
							// method.
							var ifStatement = astNode as IfStatement;
							if (ifStatement != null)
								CollectDefinitionsInAstNestedExpression(scopeManager, resultSet, declaringMember, ifStatement.ConditionExpression);
							break;
						}


					// InitializerExpression
					case 10061: {
							var initializerExpression = astNode as InitializerExpression;
							// Each element of the initializer is searched in order. An initializer
							// with no elements adds nothing.
							if (initializerExpression != null && initializerExpression.HasInitializers) {
								foreach (var childExpression in initializerExpression.Initializers)
									CollectDefinitionsInAstNestedExpression(scopeManager, resultSet, declaringMember, childExpression);
							}
							break;
						}

					// InvocationExpression
					case 10065: {
							var invocationExpression = astNode as InvocationExpression;
							// Only arguments marked as output whose expression is itself a
							// variable declaration (for example "out var x") add variables. Other
							// arguments are not descended into.
							if (invocationExpression != null && invocationExpression.HasArguments) {
								foreach (var argument in invocationExpression.Arguments) {
									// Any "out" argument that declares the variable must be checked
									if (argument.Modifiers == ParameterModifiers.Output) {
										var variableDeclarationExpression = argument.Expression as VariableDeclarationExpression;
										if (variableDeclarationExpression != null && variableDeclarationExpression.HasDeclarators) {
											foreach (var variableDeclarator in variableDeclarationExpression.Declarators)
												this.AppendVariableResolverResult(scopeManager, resultSet, declaringMember, variableDeclarator);
										}
									}
								}
							}
							break;
						}

					// IsPatternExpression
					case 10066: {
						// Visits the pattern, which leads to the DeclarationPattern or VarPattern
						// cases of this same switch.
						var isPatternExpression = astNode as IsPatternExpression;
						if (isPatternExpression != null)
							CollectDefinitionsInAstNestedExpression(scopeManager, resultSet, declaringMember, isPatternExpression.Pattern);
						break;
					}

					// LabeledStatement
					case 10069: {
							var labeledStatement = astNode as LabeledStatement;
							if (labeledStatement != null)
								CollectDefinitionsInAstNestedExpression(scopeManager, resultSet, declaringMember, labeledStatement.ChildStatement);
							break;
						}

					// LocalVariableDeclaration
					case 10075: {
							// Only the initializers are searched here. The declarators themselves
							// are added by CollectDefinitionsInAstStatements, so for "var a =
							// F(out var b);" this call contributes only b.
							var localVariableDeclaration = astNode as LocalVariableDeclaration;
							if (localVariableDeclaration != null && localVariableDeclaration.HasDeclarators) {
								foreach (var variableDeclarator in localVariableDeclaration.Declarators)
									CollectDefinitionsInAstNestedExpression(scopeManager, resultSet, declaringMember, variableDeclarator.Initializer);
							}
							break;
						}

					// MemberAccess
					case 10077: {
							// Searches the target, so "F(out var x).Length" still yields x.
							var memberAccess = astNode as MemberAccess;
							if (memberAccess != null)
								CollectDefinitionsInAstNestedExpression(scopeManager, resultSet, declaringMember, memberAccess.TargetExpression);
							break;
						}

					// ObjectCreationExpression
					case 10083: {
							// Only the object initializer is searched here.
							var objectCreationExpression = astNode as ObjectCreationExpression;
							if (objectCreationExpression != null)
								CollectDefinitionsInAstNestedExpression(scopeManager, resultSet, declaringMember, objectCreationExpression.Initializer);
							break;
						}

					// ParenthesizedExpression
					case 10089: {
							var parenthesizedExpression = astNode as ParenthesizedExpression;
							if (parenthesizedExpression != null)
								CollectDefinitionsInAstNestedExpression(scopeManager, resultSet, declaringMember, parenthesizedExpression.ChildExpression);
							break;
						}

					// VarPattern
					case 10147: {
						// A var pattern has no declared type, so its type must come from the value
						// being matched.
						var varPattern = astNode as VarPattern;
						if (varPattern != null) {
							var singleVariableDesignation = varPattern.Designation as SingleVariableDesignation;
							if (singleVariableDesignation != null) {
								// For "e is var x" the tested expression e is used as the
								// initializer. Otherwise, if the pattern is a label of a switch
								// statement, the switch's governing expression is used instead.
								var isPatternExpression = varPattern.Parent as IsPatternExpression;

								var initializer = isPatternExpression?.ChildExpression;
								// The pattern matching in this condition checks the full chain
								// SwitchLabel, then SwitchSection, then SwitchStatement. If any
								// link differs, the initializer stays null and the variable's type
								// later falls back to Object.
								if (initializer == null && varPattern.Parent is SwitchLabel switchLabel && switchLabel.Parent is SwitchSection switchSection && switchSection.Parent is SwitchStatement switchStatement)
									initializer = switchStatement.Expression;

								// Type is left unset on purpose, so that
								// AppendVariableResolverResult resolves the type from the
								// initializer chosen above.
								var variableDeclarator = new VariableDeclarator() {
									StartOffset = varPattern.StartOffset,
									EndOffset = varPattern.EndOffset,
									Parent = varPattern,
									Name = singleVariableDesignation.Name,
									Initializer = initializer,
								};
								this.AppendVariableResolverResult(scopeManager, resultSet, declaringMember, variableDeclarator);
							}
						}
						break;
					}

					// SwitchSection
					case 10121: {
						// Only the label patterns are searched here. The statements of the section
						// are read by CollectDefinitionsInAstStatements through its SwitchSection
						// case.
						var switchSection = astNode as SwitchSection;
						if (switchSection != null && switchSection.HasLabels) {
							foreach (var switchLabel in switchSection.Labels)
								this.CollectDefinitionsInAstNestedExpression(scopeManager, resultSet, declaringMember, switchLabel.Pattern);
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// Collects definitions for a query expression.
		/// </summary>
		/// <param name="scopeManager">The scope manager.</param>
		/// <param name="resultSet">The result set into which results will be added.</param>
		/// <param name="declaringMember">The member in which the definitions are declared.</param>
		/// <param name="astNode">The current AST node being checked.</param>
		/// <param name="endOffset">The end offset before which definitions should be collected.</param>
		private void CollectDefinitionsInAstQueryExpression(ResolverScopeManager scopeManager, IResolverResultSet resultSet, ITypeMemberDefinition declaringMember, QueryExpression astNode, int? endOffset) {
			// Operators are processed in source order, so each clause adds the range variables
			// that later clauses can see.
			if (astNode != null && astNode.HasQueryOperators) {
				foreach (var queryOperator in astNode.QueryOperators) {
					if (queryOperator != null) {
						// Stops at the first operator that ends past endOffset. For example, with
						// endOffset 40, an operator ending at 55 stops the walk, while one ending
						// exactly at 40 is still processed. An operator with no end offset never
						// stops the walk.
						if (endOffset.HasValue && queryOperator.EndOffset != null && queryOperator.EndOffset > endOffset)
							break;

						switch (queryOperator.Id) {

							// AggregateQueryOperator
							case 10003: {
									// Aggregate projections pass allowAggregationFunctions as
									// true, so unnamed projections may take an implicit name, and
									// a type, from an aggregation call.
									var aggregateQueryOperator = queryOperator as AggregateQueryOperator;
									if (aggregateQueryOperator != null && aggregateQueryOperator.Projection != null && aggregateQueryOperator.Projection.HasDeclarators) {
										foreach (var rangeVariableDeclarator in aggregateQueryOperator.Projection.Declarators)
											this.AppendRangeVariableResolverResult(scopeManager, resultSet, declaringMember, queryOperator, rangeVariableDeclarator, null, null, true, false);
									}
									break;
								}

							// FromQueryOperator
							case 10057: {
									// From declarators pass useItemType as true, so each range
									// variable is typed as an element of its source collection,
									// not as the collection.
									var fromClause = queryOperator as FromQueryOperator;
									if (fromClause != null && fromClause.HasDeclarators) {
										foreach (var rangeVariableDeclarator in fromClause.Declarators)
											this.AppendRangeVariableResolverResult(scopeManager, resultSet, declaringMember, queryOperator, rangeVariableDeclarator, null, null, false, true);
									}
									break;
								}

							// GroupQueryOperator
							case 10059: {
									var groupQueryOperator = queryOperator as GroupQueryOperator;
									if (groupQueryOperator != null && groupQueryOperator.Projection != null && groupQueryOperator.Projection.HasDeclarators) {
										// Everything already in the result set is discarded, so
										// after a group clause only the names the clause
										// introduces remain.
										resultSet.Results.Clear();

										// If projections can be resolved correctly, we don't need to handle the Key or Group variables special
										if (this.CanResolveImplicitQueryExpressionProjections) {
											// Key declarators get no source expression, so they
											// are typed from their own declared type or their own
											// source.
											if (groupQueryOperator.Key != null && groupQueryOperator.Key.HasDeclarators) {
												foreach (var rangeVariableDeclarator in groupQueryOperator.Key.Declarators)
													this.AppendRangeVariableResolverResult(scopeManager, resultSet, declaringMember, queryOperator, rangeVariableDeclarator, null, null, false, false);
											}

											foreach (var rangeVariableDeclarator in groupQueryOperator.Projection.Declarators) {
												if (rangeVariableDeclarator != null) {

													// Check for "Group" identifier
													var sourceSimpleName = rangeVariableDeclarator.Source as SimpleName;
													// The name is compared through AreStringsEqual, so
													// any case rules come from that method.
													if (sourceSimpleName != null && AreStringsEqual(sourceSimpleName.Text, "Group")) {

														// Resolve the element type so we can find the "Key" member
														var elementType = this.CreateTypeDefinitionForQueryExpressionGroup(scopeManager, groupQueryOperator);
														var keyProperty = this.FindQueryExpressionGroupResultProperty(elementType, groupQueryOperator);
														if (keyProperty == null)
															continue;

														// The property's return type must be a full type
														// definition. If it is not, the declarator is
														// skipped.
														elementType = keyProperty.ReturnType as ITypeDefinition;
														if (elementType == null)
															continue;

														// Create special Group variable
														var variableDefinition = new VariableDefinition(elementType, keyProperty.Name, declaringMember, rangeVariableDeclarator.Name, true, false);
														resultSet.Results.Add(new VariableResolverResult(variableDefinition));
														// Skips the general append below, so the "Group"
														// projection is not added twice.
														continue;
													}
												}

												this.AppendRangeVariableResolverResult(scopeManager, resultSet, declaringMember, queryOperator, rangeVariableDeclarator, null, null, false, false);
											}

											// Done with special types
											break;
										}

										// Determine underlying declarator and end offsets
										Expression underlyingDeclaratorExpression = null;
										Expression underlyingDeclaratorKey = null;

										// The source expression is taken only when the group
										// source has exactly one declarator. With zero or several,
										// it stays null and no projection is added at all (see the
										// check below).
										if (groupQueryOperator.Source != null && groupQueryOperator.Source.HasDeclarators && groupQueryOperator.Source.Declarators.Count == 1) {
											var firstSourceDeclarator = groupQueryOperator.Source.Declarators.FirstOrDefault();
											if (firstSourceDeclarator != null)
												underlyingDeclaratorExpression = firstSourceDeclarator.Source;
										}

										// The key expression is likewise taken only from a single
										// key declarator. When it is absent, the grouping is keyed
										// by Object inside AppendRangeVariableResolverResult.
										if (groupQueryOperator.Key != null && groupQueryOperator.Key.HasDeclarators && groupQueryOperator.Key.Declarators.Count == 1) {
											var firstKeyDeclarator = groupQueryOperator.Key.Declarators.FirstOrDefault();
											if (firstKeyDeclarator != null)
												underlyingDeclaratorKey = firstKeyDeclarator.Source;
										}

										// Passing both the source and the key makes each
										// projection typed as a grouping of the source's type by
										// the key's type.
										if (underlyingDeclaratorExpression != null) {
											foreach (var rangeVariableDeclarator in groupQueryOperator.Projection.Declarators)
												this.AppendRangeVariableResolverResult(scopeManager, resultSet, declaringMember, queryOperator, rangeVariableDeclarator, underlyingDeclaratorExpression, underlyingDeclaratorKey, false, false);
										}
									}
									break;
								}

							// JoinQueryOperator
							case 10068: {
									var joinQueryOperator = queryOperator as JoinQueryOperator;
									// Walks a chain of nested joins through ChildJoin, so every
									// join in the chain contributes its names.
									while (joinQueryOperator != null) {
										if (joinQueryOperator.Projection != null && joinQueryOperator.Projection.HasDeclarators) {
											// With a projection (an "into" name), each projection
											// declarator is typed from the join declarator's
											// source. Its item type is taken and then wrapped as
											// an enumerable. If there is no declarator, the source
											// is null and the projection falls back to its own
											// type or source.
											var sourceExpression = joinQueryOperator.Declarator?.Source;
											foreach (var rangeVariableDeclarator in joinQueryOperator.Projection.Declarators)
												this.AppendRangeVariableResolverResult(scopeManager, resultSet, declaringMember, joinQueryOperator, rangeVariableDeclarator, sourceExpression, null, false, true);
										}
										else if (joinQueryOperator.Declarator != null) {
											// Without a projection, the join's own declarator is
											// added. Because useItemType is true, it is typed from
											// its declared type, else as an element of its own
											// source.
											this.AppendRangeVariableResolverResult(scopeManager, resultSet, declaringMember, joinQueryOperator, joinQueryOperator.Declarator, null, null, false, true);
										}

										joinQueryOperator = joinQueryOperator.ChildJoin;
									}
									break;
								}

							// LetQueryOperator
							case 10071: {
									// Let declarators are added alongside existing results and
									// typed from their own declared type or source expression.
									var letQueryOperator = queryOperator as LetQueryOperator;
									if (letQueryOperator != null && letQueryOperator.Projection != null && letQueryOperator.Projection.HasDeclarators) {
										foreach (var rangeVariableDeclarator in letQueryOperator.Projection.Declarators)
											this.AppendRangeVariableResolverResult(scopeManager, resultSet, declaringMember, queryOperator, rangeVariableDeclarator, null, null, false, false);
									}
									break;
								}

							// SelectQueryOperator
							case 10106: {
									var selectQueryOperator = queryOperator as SelectQueryOperator;
									if (selectQueryOperator != null && selectQueryOperator.Projection != null && selectQueryOperator.Projection.HasDeclarators) {
										// A select clause replaces all earlier results with the
										// names it projects.
										resultSet.Results.Clear();

										foreach (var rangeVariableDeclarator in selectQueryOperator.Projection.Declarators)
											this.AppendRangeVariableResolverResult(scopeManager, resultSet, declaringMember, queryOperator, rangeVariableDeclarator, null, null, false, false);
									}
									break;
								}

						}
					}
				}

			}
		}

		/// <summary>
		/// Collects locally declared variable definitions in a using statement.
		/// </summary>
		/// <param name="scopeManager">The scope manager.</param>
		/// <param name="resultSet">The result set into which results will be added.</param>
		/// <param name="declaringMember">The member in which the definitions are declared.</param>
		/// <param name="containingAstNode">The AST node that contains <paramref name="astNode"/>.</param>
		/// <param name="astNode">The current AST node being checked.</param>
		private void CollectDefinitionsInAstUsingStatement(ResolverScopeManager scopeManager, IResolverResultSet resultSet, ITypeMemberDefinition declaringMember, IAstNode containingAstNode, IAstNode astNode) {
			var usingStatement = containingAstNode as UsingStatement;
			// Resource variables are added only when the node being checked is the using
			// statement's body, which is the only place those variables are in scope. A resource
			// given as a plain expression adds nothing.
			if (usingStatement != null && usingStatement.ChildStatement == astNode) {
				var variableDeclarationExpression = usingStatement.ResourceAcquisition as VariableDeclarationExpression;
				if (variableDeclarationExpression != null) {
					foreach (var variableDeclarator in variableDeclarationExpression.Declarators)
						this.AppendVariableResolverResult(scopeManager, resultSet, declaringMember, variableDeclarator);
				}
			}
		}

		/// <summary>
		/// Collects locally declared variable definitions from statements contained in an AST node.
		/// </summary>
		/// <param name="scopeManager">The scope manager.</param>
		/// <param name="resultSet">The result set into which results will be added.</param>
		/// <param name="declaringMember">The member in which the definitions are declared.</param>
		/// <param name="containingAstNode">The AST node that contains <paramref name="astNode"/>.</param>
		/// <param name="astNode">The current AST node being checked.</param>
		/// <param name="endOffset">The end offset before which definitions should be collected.</param>
		private void CollectDefinitionsInAstStatements(ResolverScopeManager scopeManager, IResolverResultSet resultSet, ITypeMemberDefinition declaringMember, IAstNode containingAstNode, IAstNode astNode, int? endOffset) {
			// Picks the statement list that belongs to the containing node's kind. Any other kind
			// leaves statements null and adds nothing.
			if (containingAstNode != null) {
				IEnumerable<Statement> statements = null;

				switch (containingAstNode.Id) {

					// AccessorBody
					case 10000: {
							var accessorBody = containingAstNode as AccessorBody;
							if (accessorBody != null)
								statements = accessorBody.Statements;
							break;
						}

					// AnonymousMethodExpression
					case 10004: {
							var anonymousMethod = containingAstNode as AnonymousMethodExpression;
							if (anonymousMethod != null)
								statements = anonymousMethod.Statements;
							break;
						}

					// BlockStatement
					case 10015: {
							var blockStatement = containingAstNode as BlockStatement;
							if (blockStatement != null)
								statements = blockStatement.ChildStatements;
							break;
						}

					// ConstructorBody
					case 10027: {
							var constructorBody = containingAstNode as ConstructorBody;
							if (constructorBody != null)
								statements = constructorBody.Statements;
							break;
						}

					// LambdaExpression
					case 10070: {
							var lambdaExpression = containingAstNode as LambdaExpression;
							if (lambdaExpression != null)
								statements = lambdaExpression.Statements;
							break;
						}

					// MethodBody
					case 10078: {
							var methodBody = containingAstNode as MethodBody;
							if (methodBody != null)
								statements = methodBody.Statements;
							break;
						}

					// OperatorBody
					case 10084: {
							var operatorBody = containingAstNode as OperatorBody;
							if (operatorBody != null)
								statements = operatorBody.Statements;
							break;
						}

					// SwitchSection
					case 10121: {
							var switchSection = containingAstNode as SwitchSection;
							if (switchSection != null)
								statements = switchSection.Statements;
							break;
						}

				}

				if (statements != null) {
					// Statements are read in order, and the walk stops at the current node.
					// Statements at or after it add nothing, because a local is not in scope
					// before its declaration.
					foreach (var statement in statements) {
						if (statement != null) {
							if (statement == astNode)
								break;

							// Also stops at the first statement starting at or after endOffset.
							// For example, with endOffset 120, a statement starting at 120 stops
							// the walk, and one starting at 119 is still read. A statement with no
							// start offset never stops it.
							if (endOffset.HasValue && statement.StartOffset != null && statement.StartOffset.Value >= endOffset.Value) {
								break;
							}

							// Only local declarations add variables directly. Other statement
							// kinds contribute only what the nested search below finds.
							switch (statement.Id) {

								// LocalVariableDeclaration
								case 10075: {
										var localVariableDeclaration = statement as LocalVariableDeclaration;
										if (localVariableDeclaration != null && localVariableDeclaration.HasDeclarators) {
											foreach (var variableDeclarator in localVariableDeclaration.Declarators) {
												this.AppendVariableResolverResult(scopeManager, resultSet, declaringMember, variableDeclarator);
											}
										}
										break;
									}

							}
							// Every statement, including a declaration already handled above, is
							// also searched for nested declarations. For "var a = F(out var b);"
							// the result set receives a and then b.
							this.CollectDefinitionsInAstNestedExpression(scopeManager, resultSet, declaringMember, statement);
						}
					}
				}
			}
		}

		/// <summary>
		/// Creates an implementation for <see cref="ITypeMemberDefinition"/> for the nearest containing member.
		/// </summary>
		/// <param name="scopeManager">The scope manager.</param>
		/// <param name="astNode">The AST node at the caret location.</param>
		/// <returns>An implementation for <see cref="ITypeMemberDefinition"/> for the nearest containing member if one can be found; otherwise, <see langword="null"/>.</returns>
		internal ITypeMemberDefinition CreateContainingTypeMemberDefinition(ResolverScopeManager scopeManager, IAstNode astNode) {
			// Walks up the parent chain from the caret node. The first member-declaration id
			// builds the definition. Any id in the second group ends the search with null without
			// looking higher, and reaching the root also gives null.
			while (astNode != null) {

				switch (astNode.Id) {

					// Member declarations
					case 10028:
					case 10079:
					case 10085:
					case 10094:
						return this.CreateTypeMemberDefinition(scopeManager, astNode);

					case 10022:
					case 10023:
					case 10032:
					case 10042:
					case 10064:
					case 10082:
					case 10116:
						return null;

				}

				astNode = astNode.Parent;
			}
			return null;
		}


		/// <summary>
		/// Adds a variable result for a local declarator. Its type is the declared type, else the
		/// initializer's type, else Object; a declarator without a name adds nothing.
		/// </summary>
		private void AppendVariableResolverResult(ResolverScopeManager scopeManager, IResolverResultSet resultSet, ITypeMemberDefinition declaringMember, VariableDeclarator variableDecl) {
			// A missing result set, missing declarator, missing name or empty name text adds
			// nothing.
			if ((resultSet == null) || (variableDecl == null) || (variableDecl.Name == null) || string.IsNullOrEmpty(variableDecl.Name.Text))
				return;

			// The type is chosen in order: the declared type resolved in the context of
			// declaringMember, then the type of the initializer, then Object. A var-pattern
			// declarator has no declared type, so it takes the second path.
			ITypeReference variableType = null;
			if (variableDecl.Type != null)
				variableType = this.ResolveToTypeDefinition(scopeManager, declaringMember, variableDecl.Type.CreateTypeReference());
			if ((variableType == null) && (variableDecl.Initializer != null))
				variableType = this.ResolveToTypeDefinition(scopeManager, variableDecl.Initializer);
			variableType ??= TypeReference.SystemObject;

			// The dynamic flag comes only from the declared type. A declarator typed through its
			// initializer is never marked dynamic.
			var variable = new VariableDefinition(variableType, variableDecl.Name.Text, declaringMember, variableDecl.Name, false, (variableDecl.Type != null) && variableDecl.Type.IsDynamic);
			resultSet.Results.Add(new VariableResolverResult(variable));
		}

		/// <summary>
		/// Adds a range variable result for a query declarator, typed as in
		/// <see cref="TryResolveNameInAstRangeVariableDeclarator"/>: from the source expression (made
		/// enumerable, or a grouping by the key), else from the declared type or the declarator's own
		/// source. A declarator whose name can't be found or derived adds nothing.
		/// </summary>
		private void AppendRangeVariableResolverResult(ResolverScopeManager scopeManager, IResolverResultSet resultSet, ITypeMemberDefinition declaringMember, QueryOperator queryOp,
			RangeVariableDeclarator variableDecl, Expression sourceExpression, Expression keyExpression, bool allowAggregationFunctions, bool useItemType) {
			if ((resultSet == null) || (variableDecl == null))
				return;

			// An empty name is replaced by an implicit name derived from the source expression. If
			// that derivation fails, the name becomes null and nothing is added.
			string variableName = (variableDecl.Name == null ? null : variableDecl.Name.Text);
			if (string.IsNullOrEmpty(variableName) && (variableDecl.Source != null)) {
				Expression expression = variableDecl.Source;
				if (!TryGetImplicitPropertyDefinitionData(allowAggregationFunctions, ref variableName, ref expression))
					variableName = null;
			}
			if (string.IsNullOrEmpty(variableName))
				return;

			ITypeDefinition variableType = null;
			if (sourceExpression != null) {
				// With a separate source expression, the base type is the source's element type
				// when useItemType is true. Otherwise it is the source's resolved type.
				variableType = useItemType ? GetAstEnumerableItemTypeDefinition(scopeManager, queryOp, sourceExpression, true) : ResolveToTypeDefinition(scopeManager, sourceExpression);
				if (variableType != null) {
					if (keyExpression != null) {
						ITypeDefinition keyTypeDefinition = ResolveToTypeDefinition(scopeManager, keyExpression);
						// With a key, the base type becomes a grouping keyed by the key's type, or
						// by Object if the key does not resolve. If MakeGrouping returns null, the
						// base type is kept unchanged.
						ITypeReference groupingTypeReference = variableType.MakeGrouping(keyTypeDefinition ?? TypeReference.SystemObject);
						if (groupingTypeReference != null)
							variableType = ResolveToTypeDefinition(scopeManager, declaringMember, groupingTypeReference);
					}
					else
						variableType = MakeEnumerable(scopeManager, variableType);
				}
			}
			else {
				// Without a separate source, the declared type is tried first, and then the
				// declarator's own source.
				if (variableDecl.Type != null)
					variableType = ResolveToTypeDefinition(scopeManager, declaringMember, variableDecl.Type.CreateTypeReference());
				if ((variableType == null) && (variableDecl.Source != null)) {
					if (useItemType)
						variableType = GetAstEnumerableItemTypeDefinition(scopeManager, queryOp, variableDecl.Source, true);
					else {
						Expression expression = variableDecl.Source;
						string implicitName = null;
						// For an aggregation invocation, the inner expression extracted by
						// TryGetImplicitPropertyDefinitionData is resolved first. If that gives
						// nothing, the whole source expression is resolved.
						if (allowAggregationFunctions && (expression.Id == AstNodeId.InvocationExpression) && TryGetImplicitPropertyDefinitionData(true, ref implicitName, ref expression))
							variableType = ResolveToTypeDefinition(scopeManager, expression);
						variableType ??= ResolveToTypeDefinition(scopeManager, variableDecl.Source);
					}
				}
			}

			// Any type that did not resolve falls back to Object. The flag that
			// AppendVariableResolverResult passes as false is true here for range variables.
			var variable = new VariableDefinition(variableType ?? TypeReference.SystemObject, variableName, declaringMember, variableDecl.Name, true, false);
			resultSet.Results.Add(new VariableResolverResult(variable));
		}
	}
}
