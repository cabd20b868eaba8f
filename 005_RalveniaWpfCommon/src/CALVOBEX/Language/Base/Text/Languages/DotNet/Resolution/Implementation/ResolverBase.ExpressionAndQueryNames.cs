/*
 * Resolves a simple name to the declaration that introduces it inside method bodies, the parameter
 * lists of operators and parameterized properties, and query expressions, and records what it
 * found in a ResolverScopeManager. The nested-expression walk descends through statements and
 * expressions looking for inline declarations such as pattern designations and out-argument
 * variables. The query walk scans a query's operators backwards from the one that contains the
 * name. Every Try method returns at the first success, so the order of the search decides which
 * declaration wins when a name is declared more than once. The helper that succeeds is the one
 * that sets the scope manager's state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ActiproSoftware.Text.Parsing;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation;
using SimpleName = Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.SimpleName;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Resolution.Implementation {
	/// <summary>
	/// Provides a base implementation of the <see cref="IResolver"/> interface.
	/// </summary>
	internal abstract partial class ResolverBase : IResolver {
		/// <summary>
		/// Tries to resolve a name using the nested expression of the AST.
		/// </summary>
		/// <returns><c>true</c> if the name is resolved; otherwise, <c>false</c>.</returns>
		private bool TryResolveNameInAstNestedExpression(ResolverScopeManager scopeManager, IAstNode astNode, string variableName) {
			#region Sanity Checks

			// A null child is normal here, for example a missing right-hand side or an absent
			// initializer, so each recursive call can pass child properties without checking them
			// first.
			if (astNode == null) return false;

			#endregion

			// Only the node kinds listed below are searched. Any other node kind falls through to
			// false, so declarations inside it are not found by this walk.
			switch (astNode.Id) {
				case AstNodeIds.AssignmentExpression:
					AssignmentExpression assignmentExpression = astNode as AssignmentExpression;
					// Only the right side of an assignment can hold an inline declaration that
					// this walk looks for, so the left side is not searched.
					if (assignmentExpression != null) return this.TryResolveNameInAstNestedExpression(scopeManager, assignmentExpression.RightExpression, variableName);
					break;
				case AstNodeIds.AwaitExpression:
					AwaitExpression awaitExpression = astNode as AwaitExpression;
					if (awaitExpression != null) return this.TryResolveNameInAstNestedExpression(scopeManager, awaitExpression.ChildExpression, variableName);
					break;
				case AstNodeIds.BinaryOperatorExpression:
					BinaryOperatorExpression binaryOperatorExpression = astNode as BinaryOperatorExpression;
					if (binaryOperatorExpression != null) {
						// The left operand is searched first, so with a binary expression such as
						// "a is int x && b is int x", the left designation is the one returned.
						if (this.TryResolveNameInAstNestedExpression(scopeManager, binaryOperatorExpression.LeftExpression, variableName)) return true;
						if (this.TryResolveNameInAstNestedExpression(scopeManager, binaryOperatorExpression.RightExpression, variableName)) return true;
					}
					break;
				case AstNodeIds.ConditionalExpression:
					ConditionalExpression conditionalExpression = astNode as ConditionalExpression;
					if (conditionalExpression != null) {
						// The condition part of a conditional expression is not searched, only its
						// two branches, with the true branch first.
						if (this.TryResolveNameInAstNestedExpression(scopeManager, conditionalExpression.TrueExpression, variableName)) return true;
						if (this.TryResolveNameInAstNestedExpression(scopeManager, conditionalExpression.FalseExpression, variableName)) return true;
					}
					break;
				case AstNodeIds.DeclarationPattern:
					DeclarationPattern declarationPattern = astNode as DeclarationPattern;
					if (declarationPattern != null) {
						// Only a single-variable designation such as "int x" declares a name.
						// Other designation kinds produce nothing here.
						SingleVariableDesignation designation = declarationPattern.Designation as SingleVariableDesignation;
						if (designation != null) {
							// A synthetic declarator stands in for the pattern so the shared
							// declarator resolution can be reused. It spans the pattern's offsets,
							// has the pattern as its parent and carries the pattern's declared
							// type.
							VariableDeclarator variableDeclarator = new VariableDeclarator() {
								StartOffset = declarationPattern.StartOffset,
								EndOffset = declarationPattern.EndOffset,
								Parent = declarationPattern,
								Name = designation.Name,
								Type = declarationPattern.Type,
							};
							bool shouldCheckParentScope;
							// The pattern's parent is passed as the containing node. The out value
							// is not consulted here, and success is all that matters to this walk.
							if (this.TryResolveNameInAstVariableDeclarator(scopeManager, declarationPattern.Parent, variableDeclarator, variableName, null, true, out shouldCheckParentScope)) return true;
						}
					}
					break;
				case AstNodeIds.ExpressionStatement:
					ExpressionStatement expressionStatement = astNode as ExpressionStatement;
					if (expressionStatement != null) return this.TryResolveNameInAstNestedExpression(scopeManager, expressionStatement.Expression, variableName);
					break;
				case AstNodeIds.IfStatement:
					IfStatement ifStatement = astNode as IfStatement;
					if (ifStatement != null) return this.TryResolveNameInAstNestedExpression(scopeManager, ifStatement.ConditionExpression, variableName);
					break;
				case AstNodeIds.InitializerExpression:
					InitializerExpression initializerExpression = astNode as InitializerExpression;
					if (initializerExpression != null && initializerExpression.HasInitializers) {
						foreach (Expression initializer in initializerExpression.Initializers) {
							if (this.TryResolveNameInAstNestedExpression(scopeManager, initializer, variableName)) return true;
						}
					}
					break;
				case AstNodeIds.InvocationExpression:
					InvocationExpression invocationExpression = astNode as InvocationExpression;
					if (invocationExpression != null && invocationExpression.HasArguments) {
						foreach (Argument argument in invocationExpression.Arguments) {
							// Only out arguments are examined, because "out var x" and "out T x"
							// are the argument forms that declare a variable. Other arguments and
							// the invoked target are not searched.
							if (argument.Modifiers == ParameterModifiers.Output) {
								VariableDeclarationExpression variableDeclarationExpression = argument.Expression as VariableDeclarationExpression;
								if (variableDeclarationExpression != null && variableDeclarationExpression.HasDeclarators) {
									foreach (VariableDeclarator variableDeclarator in variableDeclarationExpression.Declarators) {
										// Unlike the pattern cases, the name is compared before
										// resolution is attempted. So with "M(out var a, out var
										// b)" and the name "b", only the second declarator reaches
										// the resolver.
										if (variableDeclarator != null && variableDeclarator.Name != null && this.AreStringsEqual(variableDeclarator.Name.Text, variableName)) {
											bool shouldCheckParentScope;
											if (this.TryResolveNameInAstVariableDeclarator(scopeManager, variableDeclarationExpression.Parent, variableDeclarator, variableName, null, true, out shouldCheckParentScope)) return true;
										}
									}
								}
							}
						}
					}
					break;
				case AstNodeIds.IsPatternExpression:
					IsPatternExpression isPatternExpression = astNode as IsPatternExpression;
					// For "e is var x" the pattern is what declares the name, so the search
					// continues into it. The VarPattern case below then reads the tested
					// expression back through the pattern's parent.
					if (isPatternExpression != null) return this.TryResolveNameInAstNestedExpression(scopeManager, isPatternExpression.Pattern, variableName);
					break;
				case AstNodeIds.LabeledStatement:
					LabeledStatement labeledStatement = astNode as LabeledStatement;
					if (labeledStatement != null) return this.TryResolveNameInAstNestedExpression(scopeManager, labeledStatement.ChildStatement, variableName);
					break;
				case AstNodeIds.LocalVariableDeclaration:
					LocalVariableDeclaration localVariableDeclaration = astNode as LocalVariableDeclaration;
					if (localVariableDeclaration != null && localVariableDeclaration.HasDeclarators) {
						foreach (VariableDeclarator variableDeclarator in localVariableDeclaration.Declarators) {
							// Each declarator's initializer is searched instead of the declarator
							// itself, so a declaration such as "var r = M(out var t);" can expose
							// "t". The declarators are handled in source order.
							if (this.TryResolveNameInAstNestedExpression(scopeManager, variableDeclarator.Initializer, variableName)) return true;
						}
					}
					break;
				case AstNodeIds.MemberAccess:
					MemberAccess memberAccess = astNode as MemberAccess;
					if (memberAccess != null) return this.TryResolveNameInAstNestedExpression(scopeManager, memberAccess.TargetExpression, variableName);
					break;
				case AstNodeIds.ObjectCreationExpression:
					ObjectCreationExpression objectCreationExpression = astNode as ObjectCreationExpression;
					// Only the object initializer of a creation expression is searched. The
					// constructor arguments are not.
					if (objectCreationExpression != null) return this.TryResolveNameInAstNestedExpression(scopeManager, objectCreationExpression.Initializer, variableName);
					break;
				case AstNodeIds.ParenthesizedExpression:
					ParenthesizedExpression parenthesizedExpression = astNode as ParenthesizedExpression;
					if (parenthesizedExpression != null) return this.TryResolveNameInAstNestedExpression(scopeManager, parenthesizedExpression.ChildExpression, variableName);
					break;
				case AstNodeIds.SwitchSection:
					SwitchSection switchSection = astNode as SwitchSection;
					if (switchSection != null && switchSection.HasLabels) {
						foreach (SwitchLabel switchLabel in switchSection.Labels) {
							// Case labels are searched in order, so the first label whose pattern
							// designates the name wins.
							if (this.TryResolveNameInAstNestedExpression(scopeManager, switchLabel.Pattern, variableName)) return true;
						}
					}
					break;
				case AstNodeIds.VarPattern:
					VarPattern varPattern = astNode as VarPattern;
					if (varPattern != null) {
						SingleVariableDesignation designation = varPattern.Designation as SingleVariableDesignation;
						if (designation != null) {
							// A var pattern has no written type, so the expression being matched
							// becomes the declarator's initializer. That expression is the tested
							// operand of a parent is-expression, or failing that the governing
							// expression of the switch statement that owns the label.
							Expression patternInitializerExpression = null;
							IsPatternExpression parentIsPatternExpression = varPattern.Parent as IsPatternExpression;
							if (parentIsPatternExpression != null) patternInitializerExpression = parentIsPatternExpression.ChildExpression;
							// The switch fallback applies only when the parent chain is exactly
							// SwitchLabel, then SwitchSection, then SwitchStatement. Any other
							// chain leaves the initializer null.
							if (patternInitializerExpression == null) {
								SwitchLabel switchLabel = varPattern.Parent as SwitchLabel;
								if (switchLabel != null) {
									SwitchSection parentSwitchSection = switchLabel.Parent as SwitchSection;
									if (parentSwitchSection != null) {
										SwitchStatement switchStatement = parentSwitchSection.Parent as SwitchStatement;
										if (switchStatement != null) patternInitializerExpression = switchStatement.Expression;
									}
								}
							}
							// Like the declaration-pattern case, this synthetic declarator mirrors
							// the pattern's span and parent, but it carries an initializer in
							// place of a type.
							VariableDeclarator variableDeclarator = new VariableDeclarator() {
								StartOffset = varPattern.StartOffset,
								EndOffset = varPattern.EndOffset,
								Parent = varPattern,
								Name = designation.Name,
								Initializer = patternInitializerExpression,
							};
							bool shouldCheckParentScope;
							if (this.TryResolveNameInAstVariableDeclarator(scopeManager, varPattern.Parent, variableDeclarator, variableName, null, true, out shouldCheckParentScope)) return true;
						}
					}
					break;
			}

			// Reached when the node kind is not handled, the cast fails, or no nested declaration
			// resolved.
			return false;
		}
		/// <summary>
		/// Tries to resolve a name using an operator declaration in a particular AST.
		/// </summary>
		/// <param name="scopeManager">The scope manager for the resolution process.</param>
		/// <param name="containingAstNode">The AST node that contains the AST node to resolve.</param>
		/// <param name="astNode">The AST node to resolve.</param>
		/// <param name="simpleName">The simple name to resolve.</param>
		/// <returns><c>true</c> if the name is resolved; otherwise, <c>false</c>.</returns>
		private bool TryResolveNameInAstOperatorDeclaration(ResolverScopeManager scopeManager, IAstNode containingAstNode, IAstNode astNode, ISimpleName simpleName) {
			// A name written with type arguments, such as "x<int>", cannot refer to a parameter,
			// so it is rejected before any lookup.
			if (!simpleName.HasTypeArguments) {
				OperatorDeclaration operatorDeclaration = containingAstNode as OperatorDeclaration;
				// Parameters are in scope only when the node being resolved is the operator's body
				// itself. The reference comparison means a node from elsewhere in the declaration
				// does not qualify.
				if (operatorDeclaration != null && operatorDeclaration.HasParameters && (operatorDeclaration.Body == astNode)) {
					if (this.TryResolveNameInAstParameterDeclaration(scopeManager, operatorDeclaration, operatorDeclaration.Parameters, simpleName.Text)) return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Tries to resolve a parameter declaration.
		/// </summary>
		/// <returns><c>true</c> if the name is resolved; otherwise, <c>false</c>.</returns>
		private bool TryResolveNameInAstParameterDeclaration(ResolverScopeManager scopeManager, IAstNode decl, IList<ParameterDeclaration> parameters, string parameterName) {
			// Parameters are matched by position. The index of the matching AST parameter is used
			// to pick the parameter at the same index in the built member definition.
			for (int index = 0; index < parameters.Count; index++) {
				ParameterDeclaration parameter = parameters[index];
				if ((parameter != null) && (parameter.Name != null) && this.AreStringsEqual(parameter.Name.Text, parameterName)) {
					// The member definition is built on a clone, so any scope changes made while
					// building it do not leak into the caller's scope manager. Only the final
					// InitializeParameterScope call touches the original.
					ResolverScopeManager currentScopeManager = scopeManager.Clone();
					ITypeMemberDefinition currentMemberDef = this.CreateTypeMemberDefinition(currentScopeManager, decl);
					IParameterDefinition parameterDef = null;
					// If the definition cannot be built or has fewer parameters than the AST,
					// parameterDef stays null. The loop then goes on, so a later parameter with
					// the same name can still match.
					if ((currentMemberDef != null) && (index < ((ICollection<IParameterDefinition>)currentMemberDef.Parameters).Count)) parameterDef = ((IList<IParameterDefinition>)currentMemberDef.Parameters)[index];
					if (parameterDef != null) {
						// The parameter's declared type is resolved in the context of its member,
						// for example so that a generic type parameter of that member can be
						// found.
						ITypeDefinition declTypeDef = this.ResolveToTypeDefinition(currentScopeManager, currentMemberDef, parameterDef.Type);
						// When the type resolves, the parameter is cloned with the resolved type
						// definition attached. Otherwise the unresolved definition is recorded as
						// it is, and resolution still counts as a success.
						if (declTypeDef != null) scopeManager.InitializeParameterScope(ParameterDefinition.Clone(parameterDef, declTypeDef));
						else scopeManager.InitializeParameterScope(parameterDef);
						return true;
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Tries to resolve a name using a property declaration in a particular AST.
		/// </summary>
		/// <param name="scopeManager">The scope manager for the resolution process.</param>
		/// <param name="containingAstNode">The AST node that contains the AST node to resolve.</param>
		/// <param name="astNode">The AST node to resolve.</param>
		/// <param name="simpleName">The simple name to resolve.</param>
		/// <returns><c>true</c> if the name is resolved; otherwise, <c>false</c>.</returns>
		private bool TryResolveNameInAstPropertyDeclaration(ResolverScopeManager scopeManager, IAstNode containingAstNode, IAstNode astNode, ISimpleName simpleName) {
			if (!simpleName.HasTypeArguments) {
				PropertyDeclaration propertyDeclaration = containingAstNode as PropertyDeclaration;
				if (propertyDeclaration != null && propertyDeclaration.HasParameters && (propertyDeclaration.Body == astNode)) {
					if (this.TryResolveNameInAstParameterDeclaration(scopeManager, propertyDeclaration, propertyDeclaration.Parameters, simpleName.Text)) return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Tries to resolve a name using a query operator in a particular AST.
		/// </summary>
		/// <param name="scopeManager">The scope manager for the resolution process.</param>
		/// <param name="containingAstNode">The AST node that contains the AST node to resolve.</param>
		/// <param name="simpleName">The simple name to resolve.</param>
		/// <returns><c>true</c> if the name is resolved; otherwise, <c>false</c>.</returns>
		private bool TryResolveNameInAstQueryOperator(ResolverScopeManager scopeManager, IAstNode containingAstNode, ISimpleName simpleName) {
			#region Sanity Checks

			// As with parameters, a range variable is never written with type arguments.
			if (simpleName.HasTypeArguments) return false;
			if (containingAstNode == null) return false;

			#endregion

			// Get the query operator that wraps the expression
			QueryOperator expressionQueryOp = containingAstNode as QueryOperator;
			// The name must sit directly inside a query operator whose parent is a query
			// expression. Deeper nesting is not handled by this method.
			QueryExpression queryExpr = containingAstNode.Parent as QueryExpression;
			if ((expressionQueryOp != null) && (queryExpr != null) && queryExpr.HasQueryOperators) {

				// Find the index of the query operator that wraps the expression
				SimpleName simpleNameNode = simpleName as SimpleName;
				// The start offset is known only when the name is a SimpleName node. A name from
				// elsewhere is treated as a use that must come from an earlier operator.
				int? simpleNameOffset = (simpleNameNode != null ? simpleNameNode.StartOffset : (int?)null);
				int queryOpsIndex = queryExpr.QueryOperators.IndexOf(expressionQueryOp);

				// If we're checking a variable use, step backwards as we don't want immediate access to range variables
				if (!simpleNameOffset.HasValue) queryOpsIndex--;

				// Check the preceding query operators
				while (queryOpsIndex >= 0) {
					// Worked example for "from a in xs let b = a * 2 where b > 0 select b",
					// resolving "b" inside the where clause. The where operator is at index 2 and
					// has an offset, so the core check is tried on it first and returns null. At
					// index 1 the let clause declares b and resolves it.
					QueryOperator queryOp = queryExpr.QueryOperators[queryOpsIndex];
					if (queryOp != null) {
						// A null result means "keep looking". A true or false result is final, so
						// an operator such as select or group can stop the search and hide range
						// variables declared before it.
						bool? result = this.TryResolveNameInAstQueryOperatorCore(scopeManager, queryOp, simpleName.Text, simpleNameOffset);
						if (result.HasValue) return result.Value;
					}

					// The offset applies only to the operator that contains the name. Earlier
					// operators are searched as plain scope providers.
					simpleNameOffset = null;
					queryOpsIndex--;
				}
			}

			return false;
		}
		/// <summary>
		/// Tries to resolve a name using a query operator in a particular AST.
		/// </summary>
		/// <returns><c>true</c> if the name is resolved; <c>false</c> if processing should check explicitly-resolved query operators; otherwise, <c>null</c>.</returns>
		private bool? TryResolveNameInAstQueryOperatorCore(ResolverScopeManager scopeManager, QueryOperator queryOp, string variableName, int? variableOffset) {
			// Returns null for a null operator and for any operator kind not listed, which lets
			// the caller keep stepping back.
			if (queryOp != null) {
				switch (queryOp.Id) {
					case AstNodeIds.AggregateQueryOperator:
						AggregateQueryOperator aggregateQueryOperator = queryOp as AggregateQueryOperator;
						if (aggregateQueryOperator != null) {
							// With an offset, which happens only for the operator that contains
							// the name, an aggregate's own range variable counts only when the
							// name appears at or after the end of its declarator. A name inside
							// the aggregate's source expression therefore does not see it.
							if (variableOffset.HasValue) {
								if ((aggregateQueryOperator.Declarator != null) && (aggregateQueryOperator.Declarator.EndOffset.HasValue) && (variableOffset.Value >= aggregateQueryOperator.Declarator.EndOffset.Value)) {
									if (this.TryResolveNameInAstRangeVariableDeclarator(scopeManager, queryOp, aggregateQueryOperator.Declarator, null, null, false, true, variableName)) return true;
								}
							} else {
								// Without an offset, an aggregate earlier in the query exposes
								// only the declarators of its projection, not its own range
								// variable.
								if ((aggregateQueryOperator.Projection != null) && aggregateQueryOperator.Projection.HasDeclarators) {
									foreach (RangeVariableDeclarator declarator in aggregateQueryOperator.Projection.Declarators) {
										if (this.TryResolveNameInAstRangeVariableDeclarator(scopeManager, queryOp, declarator, null, null, true, false, variableName)) return true;
									}
								}
							}
						}
						break;
					case AstNodeIds.FromQueryOperator:
						// Every remaining kind requires a null offset. A from, group, join, let or
						// select clause never resolves names that appear inside itself.
						if (!variableOffset.HasValue) {
							FromQueryOperator fromQueryOperator = queryOp as FromQueryOperator;
							if ((fromQueryOperator != null) && fromQueryOperator.HasDeclarators) {
								foreach (RangeVariableDeclarator declarator in fromQueryOperator.Declarators) {
									if (this.TryResolveNameInAstRangeVariableDeclarator(scopeManager, queryOp, declarator, null, null, false, true, variableName)) return true;
								}
							}
						}
						break;
					case AstNodeIds.GroupQueryOperator:
						if (!variableOffset.HasValue) {
							GroupQueryOperator groupQueryOperator = queryOp as GroupQueryOperator;
							if ((groupQueryOperator != null) && (groupQueryOperator.Projection != null) && groupQueryOperator.Projection.HasDeclarators) {
								// In the implicit-projection mode, the key declarators are tried
								// first and then the projection declarators. A projection whose
								// source is the simple name "Group" is handled by building the
								// group's result type.
								if (this.CanResolveImplicitQueryExpressionProjections) {
									if ((groupQueryOperator.Key != null) && groupQueryOperator.Key.HasDeclarators) {
										foreach (RangeVariableDeclarator declarator in groupQueryOperator.Key.Declarators) {
											if (this.TryResolveNameInAstRangeVariableDeclarator(scopeManager, queryOp, declarator, null, null, false, false, variableName)) return true;
										}
									}

									foreach (RangeVariableDeclarator declarator in groupQueryOperator.Projection.Declarators) {
										if (declarator != null) {
											SimpleName source = declarator.Source as SimpleName;
											if ((source != null) && this.AreStringsEqual(source.Text, "Group")) {
												ITypeDefinition returnTypeDef = this.CreateTypeDefinitionForQueryExpressionGroup(scopeManager, groupQueryOperator);
												ITypeMemberDefinition groupResultProp = this.FindQueryExpressionGroupResultProperty(returnTypeDef, groupQueryOperator);
												// If the group result property is missing or has a
												// different name, the search moves to the next
												// declarator. That declarator is then not offered to
												// the generic declarator resolution below.
												if ((groupResultProp == null) || !this.AreStringsEqual(groupResultProp.Name, variableName)) continue;
												ITypeMemberDefinition containingMemberRef = this.CreateContainingTypeMemberDefinition(scopeManager, queryOp);
												returnTypeDef = groupResultProp.ReturnType as ITypeDefinition;
												// The type scope is initialized only when the
												// property's return type is a type definition. The
												// same condition is passed to the variable scope, so
												// that scope knows whether a type scope is present.
												if (returnTypeDef != null) scopeManager.InitializeTypeScope(returnTypeDef, false);
												scopeManager.InitializeVariableScope(variableName, (returnTypeDef != null), containingMemberRef, declarator.Name, true, false);
												return true;
											}
										}

										if (this.TryResolveNameInAstRangeVariableDeclarator(scopeManager, queryOp, declarator, null, null, false, false, variableName)) return true;
									}
								} else {
									// Otherwise, the source and key expressions are taken only
									// when the group's source or key clause has exactly one
									// declarator. With zero or several declarators, the expression
									// stays null.
									Expression sourceExpression = null;
									if ((groupQueryOperator.Source != null) && (groupQueryOperator.Source.HasDeclarators) && (groupQueryOperator.Source.Declarators.Count == 1)) {
										RangeVariableDeclarator sourceVariableDeclarator = groupQueryOperator.Source.Declarators.FirstOrDefault();
										if (sourceVariableDeclarator != null) sourceExpression = sourceVariableDeclarator.Source;
									}

									Expression keyExpression = null;
									if ((groupQueryOperator.Key != null) && (groupQueryOperator.Key.HasDeclarators) && (groupQueryOperator.Key.Declarators.Count == 1)) {
										RangeVariableDeclarator keyVariableDeclarator = groupQueryOperator.Key.Declarators.FirstOrDefault();
										if (keyVariableDeclarator != null) keyExpression = keyVariableDeclarator.Source;
									}

									// Without a source expression, no projection declarator is
									// tried, and the method still returns false below.
									if (sourceExpression != null) {
										foreach (RangeVariableDeclarator declarator in groupQueryOperator.Projection.Declarators) {
											if (this.TryResolveNameInAstRangeVariableDeclarator(scopeManager, queryOp, declarator, sourceExpression, keyExpression, false, false, variableName)) return true;
										}
									}
								}

								// A group with a projection ends the backward search whether or
								// not anything matched, because range variables declared before
								// the group are not visible after it.
								return false;
							}
						}
						break;
					case AstNodeIds.JoinQueryOperator:
						if (!variableOffset.HasValue) {
							JoinQueryOperator joinQueryOperator = queryOp as JoinQueryOperator;
							// A join can carry nested joins through ChildJoin. Each level in the
							// chain is searched, outermost first, until one resolves.
							while (joinQueryOperator != null) {
								if ((joinQueryOperator.Projection != null) && joinQueryOperator.Projection.HasDeclarators) {
									foreach (RangeVariableDeclarator declarator in joinQueryOperator.Projection.Declarators) {
										// The source of the join's own declarator is passed along
										// with each projection declarator, so a projected variable
										// can be typed from the joined sequence.
										Expression source = (joinQueryOperator.Declarator != null ? joinQueryOperator.Declarator.Source : null);
										if (this.TryResolveNameInAstRangeVariableDeclarator(scopeManager, joinQueryOperator, declarator, source, null, false, true, variableName)) return true;
									}
								} else if (joinQueryOperator.Declarator != null) {
									// A join without a projection exposes its own range variable
									// directly.
									if (this.TryResolveNameInAstRangeVariableDeclarator(scopeManager, joinQueryOperator, joinQueryOperator.Declarator, null, null, false, true, variableName)) return true;
								}

								joinQueryOperator = joinQueryOperator.ChildJoin;
							}
						}
						break;
					case AstNodeIds.LetQueryOperator:
						if (!variableOffset.HasValue) {
							LetQueryOperator letQueryOperator = queryOp as LetQueryOperator;
							if ((letQueryOperator != null) && (letQueryOperator.Projection != null) && letQueryOperator.Projection.HasDeclarators) {
								foreach (RangeVariableDeclarator declarator in letQueryOperator.Projection.Declarators) {
									if (this.TryResolveNameInAstRangeVariableDeclarator(scopeManager, queryOp, declarator, null, null, false, false, variableName)) return true;
								}
							}
						}
						break;
					case AstNodeIds.SelectQueryOperator:
						if (!variableOffset.HasValue) {
							SelectQueryOperator selectQueryOperator = queryOp as SelectQueryOperator;
							if ((selectQueryOperator != null) && (selectQueryOperator.Projection != null) && selectQueryOperator.Projection.HasDeclarators) {
								foreach (RangeVariableDeclarator declarator in selectQueryOperator.Projection.Declarators) {
									if (this.TryResolveNameInAstRangeVariableDeclarator(scopeManager, queryOp, declarator, null, null, false, false, variableName)) return true;
								}
								// A select with a projection ends the search even when none of its
								// declarators match, so names declared before it do not leak past
								// it.
								return false;
							}
						}
						break;
				}
			}
			// Null tells the caller to continue with the previous operator. This includes handled
			// kinds whose declarators did not match, such as from, join and let.
			return default(bool?);
		}
	}
}
