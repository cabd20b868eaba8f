using System;
using System.Collections.Generic;
using System.Linq;
using ActiproSoftware.Text.Parsing;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation;
using NamespaceDeclaration = Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.NamespaceDeclaration;
using SimpleName = Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.SimpleName;
using QualifiedName = Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.QualifiedName;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Resolution.Implementation;

/// <summary>
/// Provides the abstract base implementation of an <see cref="IResolver"/>.
/// </summary>
internal abstract partial class ResolverBase : IResolver
{

	/// <summary>
	/// Creates a new type member definition for the given type member declaration.
	/// </summary>
	/// <param name="scopeManager">The <see cref="ResolverScopeManager"/> that is resolving names.</param>
	/// <param name="memberDecl">The <see cref="IAstNode"/> that is a type member declaration.</param>
	/// <returns>An <see cref="ITypeMemberDefinition"/> that represents the member definition for the given member declaration; or <c>null</c>.</returns>
	private ITypeMemberDefinition CreateTypeMemberDefinition(ResolverScopeManager scopeManager, IAstNode memberDecl) {
		if (scopeManager == null) throw new ArgumentNullException(nameof(scopeManager));
		if (memberDecl == null) throw new ArgumentNullException(nameof(memberDecl));

		// Try change the scope manager to be in the containing type declaration context
		IAstNode node = memberDecl.Parent;
		// The nearest enclosing TypeDeclaration wins, so a member of a nested type is bound to the
		// innermost type. With no enclosing type, typeDef and sourceKey stay null and the loader
		// still runs.
		TypeDeclaration typeDecl = null;
		while (node != null) {
			typeDecl = node as TypeDeclaration;
			if (typeDecl != null) break;
			node = node.Parent;
		}

		// Get the type definition for the type containing the statement
		string sourceKey = null;
		ITypeDefinition typeDef = null;
		if (typeDecl != null) {
			sourceKey = typeDecl.GetSourceKey();
			// ResolveTypeDeclaration writes its results into scopeManager itself, so the caller's
			// scope state changes as a side effect.
			if (ResolveTypeDeclaration(scopeManager, typeDecl)) {
				IResolverResultSet resultSet = scopeManager.CreateResultSet();
				if ((resultSet != null) && (resultSet.Results.Count > 0)) {
					ITypeResolverResult typeResult = resultSet.Results[0] as ITypeResolverResult;
					if ((typeResult != null) && (typeResult.Type != null)) {
						typeDef = typeResult.Type as ITypeDefinition;
					}
				}
			}
		}

		// Create a source file loader
		SourceFileLoader sourceFileLoader = new SourceFileLoader(ProjectAssembly.GetAssemblyName(), sourceKey, this.IsCaseSensitive);

		// Delegate to the source loader
		switch (memberDecl.Id) {
			case DotNetAstNodeIds.ConstructorDeclaration:
				ConstructorDeclaration constructorDecl = memberDecl as ConstructorDeclaration;
				if (constructorDecl != null) {
					return sourceFileLoader.CreateMemberDefinition(typeDef, constructorDecl);
				}
				break;
			case DotNetAstNodeIds.MethodDeclaration:
				MethodDeclaration methodDecl = memberDecl as MethodDeclaration;
				if (methodDecl != null) {
					return sourceFileLoader.CreateMemberDefinition(typeDef, methodDecl);
				}
				break;
			case DotNetAstNodeIds.OperatorDeclaration:
				OperatorDeclaration operatorDecl = memberDecl as OperatorDeclaration;
				if (operatorDecl != null) {
					return sourceFileLoader.CreateMemberDefinition(typeDef, operatorDecl);
				}
				break;
			case DotNetAstNodeIds.PropertyDeclaration:
				PropertyDeclaration propertyDecl = memberDecl as PropertyDeclaration;
				if (propertyDecl != null) {
					return sourceFileLoader.CreateMemberDefinition(typeDef, propertyDecl);
				}
				break;
		}

		// Reached for other member kinds, such as events, fields and indexers, or when the node Id
		// does not match its runtime class.
		return null;
	}

	/// <summary>
	/// Returns the <see cref="IParameterDefinition"/> for the property setter's value parameter, if known.
	/// </summary>
	/// <param name="declaringMember">The <see cref="ITypeMemberDefinition"/> that is the declaring member; or <c>null</c> if unknown.</param>
	/// <param name="astNode">The <see cref="IAstNode"/> for which ancestor relevant to the data type parameter should be retrieved.</param>
	/// <returns>An <see cref="IParameterDefinition"/>; or <c>null</c> if not found.</returns>
	internal static IParameterDefinition GetAstContainingPropertyAccessorDeclarationValueParameterDeclaration(ITypeMemberDefinition declaringMember, IAstNode astNode) {
		// Walk up AST hierarchy
		if (declaringMember.Kind == TypeMemberDefinitionKind.Property) {
			while (astNode != null) {
				if (astNode.Id == DotNetAstNodeIds.AccessorDeclaration) {
					AccessorDeclaration accessorDecl = astNode as AccessorDeclaration;
					if ((accessorDecl != null) && (accessorDecl.Kind == AccessorKind.Set)) {
						// The default name of a setter's implicit parameter. An explicitly
						// declared, non-empty first parameter name replaces it.
						string name = "value";

						// Look for parameter delcaration
						if ((accessorDecl.Parameters.Count > 0) && (accessorDecl.Parameters[0] != null) && (accessorDecl.Parameters[0].Name != null)) {
							string currentParamName = accessorDecl.Parameters[0].Name.Text;
							if (!String.IsNullOrEmpty(currentParamName)) name = currentParamName;
						}

						// The value parameter takes the property's type. The first accessor found
						// on the upward walk decides; if it is not a setter, the walk continues to
						// outer nodes.
						return new ParameterDefinition {
							declaringMember = declaringMember,
							name = name,
							type = declaringMember.ReturnType
						};
					}
				}
				astNode = astNode.Parent;
			}
		}
		// Also null when the declaring member is not a property. declaringMember itself must not
		// be null, because its Kind is read first.
		return null;
	}

	/// <summary>
	/// Returns a <see cref="ITypeDefinition"/> for the enumerable item type of the given enumerable type definition.
	/// </summary>
	/// <param name="scopeManager">The <see cref="ResolverScopeManager"/> that is resolving names.</param>
	/// <param name="containingAstNode">The <see cref="IAstNode"/> which contains the type definition.</param>
	/// <param name="enumerableExpression">The <see cref="Expression"/> to resolve to a type.</param>
	/// <param name="allowObjectFallback">If the type is unknown, whether to fallback to <c>System.Object</c>.</param>
	/// <returns>A <see cref="ITypeDefinition"/> that is the item type of the given enumerable type; or <c>null</c>.</returns>
	private ITypeDefinition GetAstEnumerableItemTypeDefinition(ResolverScopeManager scopeManager, IAstNode containingAstNode, Expression enumerableExpression, bool allowObjectFallback) {
		if (enumerableExpression == null) throw new ArgumentNullException(nameof(enumerableExpression));

		// Resolving through a clone keeps results and position in the caller's scope manager
		// untouched.
		ResolverScopeManager currentScopeManager = scopeManager.Clone(containingAstNode);

		// Resolve expression as type definition with context type
		var result = this.ResolveToTypeDefinitionWithContext(currentScopeManager, enumerableExpression);
		if (result != null) {
			// Get inheritance hierarchy
			var typeDefs = this.GetTypeDefinitionInheritanceHierarchy(currentScopeManager, scopeManager.Context.GetResolvedContainingTypeDefinition(scopeManager), result.Item1);
			if (typeDefs != null) {
				foreach (ITypeDefinition typeDef in typeDefs) {
					if (typeDef != null) {
						// The generic IEnumerable is matched by metadata name with the arity
						// suffix, "IEnumerable`1". Whichever of the two enumerable interfaces
						// appears first in the hierarchy decides the result, and no further types
						// are examined after it.
						if (typeDef.IsGenericType && (typeDef.Name == "IEnumerable`1") && (typeDef.Namespace == "System.Collections.Generic")) {
							ITypeReferenceCollection typeArgs = typeDef.TypeArguments;
							if (typeArgs != null) {
								if (typeArgs.Count == 1) {
									// The type argument is resolved in the context type from the
									// expression when there is one, and otherwise in the scope's
									// context type definition. That way generic parameters of the
									// source type can be bound.
									ITypeDefinition itemTypeDef = this.ResolveToTypeDefinition(scopeManager, result.Item2 ?? scopeManager.GetContextTypeDefinition(), typeArgs[0]);
									if (itemTypeDef != null) return itemTypeDef;
								}
							}
							// Reached when the generic interface's argument cannot be resolved. It
							// ends the search instead of falling through to the non-generic
							// IEnumerable.
							if (allowObjectFallback) return this.ResolveToTypeDefinition(scopeManager, (ITypeDefinition)null, TypeReference.SystemObject);

							return null;
						} else if (!typeDef.IsGenericType && (typeDef.Name == "IEnumerable") && (typeDef.Namespace == "System.Collections")) {
							// Couldn't find a specific loop type from expression
							if (allowObjectFallback) return this.ResolveToTypeDefinition(scopeManager, (ITypeDefinition)null, TypeReference.SystemObject);

							return null;
						}
					}
				}
			}
		}

		// Also returned when neither enumerable interface is in the hierarchy, whatever
		// allowObjectFallback is.
		return null;
	}

	/// <summary>
	/// Returns a <see cref="ITypeReference"/> for the parameter of the member which the variable is being used as an argument for.
	/// </summary>
	/// <param name="scopeManager">The <see cref="ResolverScopeManager"/> that is resolving names.</param>
	/// <param name="variableDecl">The <see cref="VariableDeclarator"/> for which to retrieve the type definition.</param>
	/// <returns>An <see cref="ITypeReference"/> that is the parameter type; or <c>null</c>.</returns>
	private ITypeReference GetAstParameterTypeDefinitionForInvokedArgument(ResolverScopeManager scopeManager, VariableDeclarator variableDecl) {
		VariableDeclarationExpression varDeclExpr = variableDecl.Parent as VariableDeclarationExpression;
		if (varDeclExpr != null) {
			Argument argument = varDeclExpr.Parent as Argument;
			if (argument != null) {
				InvocationExpression invocationExpr = argument.Parent as InvocationExpression;
				if ((invocationExpr != null) && (invocationExpr.HasArguments)) {
					// Only the first result of the target expression is used, so for overloaded
					// methods the parameter comes from whichever overload is listed first.
					ResolverScopeManager currentScopeManager = scopeManager.Clone(invocationExpr.TargetExpression);
					if (this.ResolveAstExpression(currentScopeManager, invocationExpr.TargetExpression)) {
						IResolverResultSet resultSet = currentScopeManager.CreateResultSet();
						if ((resultSet != null) && (resultSet.Results.Count > 0)) {
							TypeMemberResolverResult memberResult = resultSet.Results[0] as TypeMemberResolverResult;
							if ((memberResult != null) && (memberResult.Member != null)) {
								// Try to find any named parameters first
								IParameterDefinition paramDef = null;
								if (!String.IsNullOrEmpty(argument.Name)) {
									// Named arguments are matched by name, using the language's
									// case sensitivity. If no parameter has that name, the result
									// is null and there is no positional fallback.
									paramDef = memberResult.Member.Parameters.FirstOrDefault((p) => AreStringsEqual(p.Name, argument.Name));
								} else {
									// No named parameters; find positional parameter
									int parameterIndex = invocationExpr.Arguments.IndexOf(argument);
									// Bounds check. A params array or surplus arguments can give
									// an index past the declared parameters.
									if ((parameterIndex >= 0) && (parameterIndex < memberResult.Member.Parameters.Count)) {
										paramDef = memberResult.Member.Parameters[parameterIndex];
									}
								}

								if (paramDef == null) return null;

								// Got it!
								return paramDef.Type;
							}
						}
					}
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Returns the target type definition for the given AST node.
	/// </summary>
	/// <param name="scopeManager">The <see cref="ResolverScopeManager"/> that is resolving names.</param>
	/// <param name="astNode">The <see cref="IAstNode"/> for which the target type definition should be returned; or <c>null</c> to return <c>null</c>.</param>
	/// <param name="delegateParameterIndex">The zero-based parameter index to return from an anonymous method if the target type is a delegate.</param>
	/// <returns>An <see cref="ITypeDefinition"/> that is the target type definition for the given AST node; or <c>null</c> if a type definition could not be determined.</returns>
	private ITypeDefinition GetAstTargetTypeDefinition(ResolverScopeManager scopeManager, IAstNode astNode, int? delegateParameterIndex) {
		var originalAstNode = astNode;

		// Walk up the AST tree until we get one that we know
		ITypeDefinition targetTypeDef = null;
		int paramIndex = 0;
		ITypeMemberDefinition targetInvocationMemberDef = null;
		ITypeMemberDefinition contextMemberDef = null;
		if (astNode != null) {
			IAstNode currentNode = astNode.Parent;
			while (currentNode != null) {
				switch (currentNode.Id) {
					case DotNetAstNodeIds.Argument: {
							Argument argument = currentNode as Argument;
							if (argument != null) {
								InvocationExpression invocationExpr = argument.Parent as InvocationExpression;
								if (invocationExpr != null) {
									if (invocationExpr.HasArguments) {
										// The index is call-site positional, so a named argument
										// gets the position where it was written, not the position
										// of its parameter. It is corrected for extension methods
										// further down.
										paramIndex = invocationExpr.Arguments.IndexOf(argument);
										// The cloned scope is rooted at the invocation's parent,
										// so the invocation itself is resolved from outside.
										ResolverScopeManager currentScopeManager = scopeManager.Clone(invocationExpr.Parent);
										if (this.ResolveAstInvocationExpression(currentScopeManager, invocationExpr)) {
											IResolverResultSet resultSet = currentScopeManager.CreateResultSet();
											if ((resultSet != null) && (resultSet.Results.Count > 0)) {
												TypeMemberResolverResult memberResult = resultSet.Results.FirstOrDefault() as TypeMemberResolverResult;
												if (memberResult != null) {
													targetInvocationMemberDef = memberResult.Member;
												}
											}
										}
									}
								} else {
									ObjectCreationExpression objCreationExpr = argument.Parent as ObjectCreationExpression;
									if (objCreationExpr?.Type != null) {
										contextMemberDef = this.CreateContainingTypeMemberDefinition(scopeManager, astNode);
										targetTypeDef = this.ResolveToTypeDefinition(scopeManager, contextMemberDef, objCreationExpr.Type.CreateTypeReference());
									}
								}
							}
							break;
						}
					case DotNetAstNodeIds.AssignmentExpression: {
							AssignmentExpression assignmentExpr = currentNode as AssignmentExpression;
							// Only the right side of an assignment gets a target type from the
							// left side. A node on the left gets none.
							if ((assignmentExpr != null) && (assignmentExpr.RightExpression == astNode) && (assignmentExpr.LeftExpression != null)) {
								targetTypeDef = this.ResolveToTypeDefinition(scopeManager, assignmentExpr.LeftExpression);
							}
							break;
						}
					// Parentheses are transparent. astNode is advanced too, so the identity checks
					// against RightExpression and Initializer compare with the outermost
					// parenthesized form.
					case DotNetAstNodeIds.ParenthesizedExpression:
						// Keep searching up
						astNode = currentNode;
						currentNode = astNode.Parent;
						continue;
					case DotNetAstNodeIds.VariableDeclarator: {
							VariableDeclarator varDecl = currentNode as VariableDeclarator;
							// Only an explicitly typed declarator supplies a target type. For an
							// implicitly typed variable the Type is null and the branch is
							// skipped.
							if ((varDecl != null) && (varDecl.Initializer == astNode) && (varDecl.Type != null)) {
								contextMemberDef = this.CreateContainingTypeMemberDefinition(scopeManager, astNode);
								targetTypeDef = this.ResolveToTypeDefinition(scopeManager, contextMemberDef, varDecl.Type.CreateTypeReference());
							}
							break;
						}
				}

				// Once delegateParameterIndex is set, the method returns on the first ancestor it
				// reaches after skipping parentheses, whether or not that ancestor produced a
				// type. A lambda nested deeper than one level therefore yields null.
				if (delegateParameterIndex != null) {
					// Search for a delegate type and resolve to the delegate's invoke method parameters
					if (targetInvocationMemberDef != null) {
						// For an extension method the first declared parameter is the extended
						// instance, and the call site never lists it as an argument. So call-site
						// index 0 maps to declared index 1. For example, in list.Where(x => ...)
						// the lambda is argument 0 but parameter 1.
						if (targetInvocationMemberDef.ExtensionType != null) paramIndex += 1;
						IParameterDefinitionCollection paramDefs = targetInvocationMemberDef.Parameters;
						if ((paramDefs != null) && (paramIndex < paramDefs.Count)) {
							IParameterDefinition paramDef = paramDefs[paramIndex];
							if ((paramDef != null) && (paramDef.Type != null)) {
								contextMemberDef = this.CreateContainingTypeMemberDefinition(scopeManager, astNode);
								targetTypeDef = this.ResolveToTypeDefinition(scopeManager, contextMemberDef, paramDef.Type);
							}
						}
					}

					// Unwrap expression definitions
					if ((targetTypeDef != null) && targetTypeDef.IsLinqExpressionClass()) {
						// The wrapped delegate is the single type argument. If that argument is
						// not an ITypeDefinition it becomes null here, and the delegate unwrap
						// below is skipped.
						targetTypeDef = targetTypeDef.TypeArguments[0] as ITypeDefinition;
					}

					// Unwrap delegates
					if ((targetTypeDef != null) && (targetTypeDef.Kind == TypeDefinitionKind.Delegate)) {
						var invokeMemberDefs = targetTypeDef.Members["Invoke", this.IsCaseSensitive];
						if (invokeMemberDefs != null) {
							ITypeMemberDefinition invokeMemberDef = invokeMemberDefs.FirstOrDefault();
							if (invokeMemberDef != null) {
								IParameterDefinitionCollection paramDefs = invokeMemberDef.Parameters;
								// delegateParameterIndex is nullable, so this comparison uses
								// lifted semantics. It is non-null here, guarded by the enclosing
								// check, so it acts as a plain bounds test before .Value is read.
								if ((paramDefs != null) && (delegateParameterIndex < paramDefs.Count) && (paramDefs[delegateParameterIndex.Value].Type != null)) {
									// Earlier branches may already have built the context member
									// from astNode. If none did, it is built from originalAstNode,
									// because astNode may have been moved up to an enclosing
									// parenthesized expression.
									if (contextMemberDef == null) contextMemberDef = this.CreateContainingTypeMemberDefinition(scopeManager, originalAstNode);
									ITypeDefinition resolvedTypeDef = this.ResolveToTypeDefinition(scopeManager, contextMemberDef, paramDefs[delegateParameterIndex.Value].Type);
									if (resolvedTypeDef != null) return resolvedTypeDef;
								}
							}
						}
					}

					// Not supported yet
					return null;
				}

				// Without a delegate index the first ancestor that is not a parenthesized
				// expression decides the result. Unrecognized ancestors give null. The loop never
				// goes past one step.
				return targetTypeDef;
			}
		}

		return null;
	}

	/// <summary>
	/// Resolves the given namespace declaration, using only the first <paramref name="identifierCount"/> identifiers defined in the namespace name.
	/// </summary>
	/// <param name="scopeManager">The <see cref="ResolverScopeManager"/> that is resolving names.</param>
	/// <param name="namespaceDecl">The <see cref="NamespaceDeclaration"/> to resolve.</param>
	/// <param name="identifierCount">The number of leading identifiers in the namespace name to use when resolving.</param>
	/// <returns><c>true</c> if the namespace declaration was resolved; otherwise, <c>false</c>.</returns>
	private bool ResolveNamespaceDeclaration(ResolverScopeManager scopeManager, NamespaceDeclaration namespaceDecl, int identifierCount) {
		if ((namespaceDecl != null) && (namespaceDecl.Name != null)) {
			// Add in identifiers from antecendent namespace declarations
			QualifiedName newQualifiedName = namespaceDecl.Name.Clone();
			// Trims the name to its leading identifierCount parts. For example, with count 2,
			// A.B.C becomes A.B.
			while (newQualifiedName.Identifiers.Count > identifierCount) {
				newQualifiedName.Identifiers.RemoveAt(newQualifiedName.Identifiers.Count - 1);
			}
			IAstNode node = namespaceDecl.Parent;
			while (node != null) {
				if (node.Id == DotNetAstNodeIds.NamespaceDeclaration) {
					NamespaceDeclaration parentNamespaceDecl = node as NamespaceDeclaration;
					if ((parentNamespaceDecl != null) && (parentNamespaceDecl.Name != null) && (parentNamespaceDecl.Name.HasIdentifiers)) {
						IList<SimpleName> currentIdentifiers = parentNamespaceDecl.Name.Identifiers;
						if (currentIdentifiers != null) {
							// Each enclosing namespace is prepended in reverse order, so the
							// identifier order is preserved. For outer namespace X.Y containing
							// A.B, the name becomes X.Y.A.B. Each higher ancestor is prepended in
							// front of that.
							for (int i = currentIdentifiers.Count - 1; i >= 0; i--) {
								newQualifiedName.Identifiers.Insert(0, currentIdentifiers[i]);
							}
						}
					}
				}
				node = node.Parent;
			}
			ResolverScopeManager nestedScopeManager = scopeManager.Clone(namespaceDecl.Parent);
			bool result = this.ResolveQualifiedName(nestedScopeManager, newQualifiedName);
			// Results are copied back only on success, so a failed attempt leaves the caller's
			// scope as it was.
			if (result) scopeManager.CopyResultsFrom(nestedScopeManager);
			return result;
		}
		return false;
	}

	/// <summary>
	/// Resolves the given simple name to a list of results.
	/// </summary>
	/// <param name="scopeManager">The <see cref="ResolverScopeManager"/> that is resolving names.</param>
	/// <param name="simpleName">The <see cref="ISimpleName"/> to resolve.</param>
	/// <returns><c>true</c> if the name was resolved; otherwise, <c>false</c>.</returns>
	private bool ResolveSimpleNameFromAstContext(ResolverScopeManager scopeManager, ISimpleName simpleName) {
		IAstNode parentNode = scopeManager.Context.ContainingAstNode;
		IAstNode node = parentNode;

		ResolverScopeManager implicitForEachStatementScopeManager = null;

		int? offset = null;
		if (parentNode != null) {
			// For names without type arguments search declared variables and named parameters
			if (!simpleName.HasTypeArguments) {
				// Search for a variable declaration or parameter

				// Get the offset of the result being resolved
				IResolverRequest request = scopeManager.ResolverData.OriginalRequest;
				if ((request != null) && (request.Context != null)) {
					// The request's target offset limits statement lookups to declarations visible
					// at that point.
					if (request.Context.TargetSnapshotOffset != null) offset = request.Context.TargetSnapshotOffset.Value.Offset;
				}

				// Search for matches
				if (this.TryResolveNameInAstStatements(scopeManager, node, parentNode, offset, simpleName.Text)) return true;
			}

			// See if we should search for members within the containing type of the expression identifier
			bool canContainingTypeMembersBeIgnored = !scopeManager.IsInObjectCreationExpression && !scopeManager.IgnoreMembersForSimpleNameContext;

			// Walk up the AST tree
			while (node != null) {
				switch (node.Id) {
					// Query operators
					case DotNetAstNodeIds.AggregateQueryOperator:
					case DotNetAstNodeIds.DistinctQueryOperator:
					case DotNetAstNodeIds.FromQueryOperator:
					case DotNetAstNodeIds.GroupByQueryOperator:
					case DotNetAstNodeIds.JoinQueryOperator:
					case DotNetAstNodeIds.LetQueryOperator:
					case DotNetAstNodeIds.OrderByQueryOperator:
					case DotNetAstNodeIds.SelectQueryOperator:
					case DotNetAstNodeIds.SkipQueryOperator:
					case DotNetAstNodeIds.SkipWhileQueryOperator:
					case DotNetAstNodeIds.TakeQueryOperator:
					case DotNetAstNodeIds.TakeWhileQueryOperator:
					case DotNetAstNodeIds.WhereQueryOperator:
						// Search the AST context for a match
						if (this.TryResolveNameInAstQueryOperator(scopeManager, node, simpleName)) return true;

						break;
					case DotNetAstNodeIds.VariableDeclarator: {
							VariableDeclarator varDecl = node as VariableDeclarator;
							// The name being resolved is itself the declared name of an explicitly
							// typed variable, so it refers to nothing else.
							if ((varDecl != null) && (varDecl.Name == parentNode) && (varDecl.Type != null)) {
								return false;
							}
							break;
						}
					case DotNetAstNodeIds.ForEachStatement: {
							// We need to resolve the implicit foreach statement typedef to the explicit type
							ResolverScopeManager tempImplicitScopeManager = scopeManager.Clone();
							// Results go into a clone, so an implicit foreach variable that cannot
							// be typed does not pollute the scope. It is held as a fallback while
							// outer scopes are searched.
							if (this.TryResolveNameInAstForEachStatement(tempImplicitScopeManager, node, parentNode, simpleName, out bool wasEmptyImplicitVar)) {
								// Some languages don't provide local type info
								if (wasEmptyImplicitVar && !this.CanResolveImplicitForEachStatementVariableDeclarators) {
									// Just save the result and keep traversing up the chain (limited type info)
									if (implicitForEachStatementScopeManager == null) implicitForEachStatementScopeManager = tempImplicitScopeManager;
								} else {
									scopeManager.CopyResultsFrom(tempImplicitScopeManager);
									return true;
								}
							}
							break;
						}
					case DotNetAstNodeIds.ForStatement: {
							if (this.TryResolveNameInAstForStatement(scopeManager, node, parentNode, simpleName)) {
								return true;
							}
							break;
						}
					case DotNetAstNodeIds.NestedExpression: {
							// rerun the statement name lookup logic since we are in a new scope in case there are variables declared that we can use
							if (this.TryResolveNameInAstNestedExpression(scopeManager, node, simpleName.Text)) {
								return true;
							}
							break;
						}
					case DotNetAstNodeIds.ObjectInitializerExpression:
						// rerun the statement name lookup logic since we are in a new scope in case there are variables declared
						if (parentNode != null && !simpleName.HasTypeArguments) {
							if (this.TryResolveNameInAstStatements(scopeManager, node, parentNode, parentNode.StartOffset, simpleName.Text)) return true;
						}
						if (this.TryResolveNameInAstNestedExpression(scopeManager, node, simpleName.Text)) {
							return true;
						}
						break;
					case DotNetAstNodeIds.UsingStatement: {
							if (this.TryResolveNameInAstUsingStatement(scopeManager, node, parentNode, simpleName)) {
								return true;
							}
							break;
						}
					case DotNetAstNodeIds.CatchClause: {
							if (this.TryResolveNameInAstCatchClause(scopeManager, node, parentNode, simpleName)) return true;
							break;
						}
					case DotNetAstNodeIds.AccessorDeclaration: {
							if (this.TryResolveNameInAstAccessorDeclaration(scopeManager, node, simpleName)) return true;
							break;
						}
					case DotNetAstNodeIds.AnonymousTypeObjectCreationExpression: {
							// do not search the type definition members for an anonymous type creation expression
							canContainingTypeMembersBeIgnored = false;
							break;
						}
					case DotNetAstNodeIds.ConstructorDeclaration: {
							if (this.TryResolveNameInAstConstructorDeclaration(scopeManager, node, parentNode, simpleName)) {
								return true;
							}
							break;
						}
					case DotNetAstNodeIds.MethodDeclaration: {
							if (this.TryResolveNameInAstMethodDeclaration(scopeManager, node, parentNode, simpleName)) {
								return true;
							}
							break;
						}
					case DotNetAstNodeIds.OperatorDeclaration: {
							if (this.TryResolveNameInAstOperatorDeclaration(scopeManager, node, parentNode, simpleName)) {
								return true;
							}
							break;
						}
					case DotNetAstNodeIds.PropertyDeclaration: {
							if (this.TryResolveNameInAstPropertyDeclaration(scopeManager, node, parentNode, simpleName)) {
								return true;
							}
							break;
						}
					case DotNetAstNodeIds.AttributeArgument: {
							AttributeArgument attributeArg = node as AttributeArgument;
							// The name of a named attribute argument at the target offset is a
							// property of the attribute, not a symbol in this scope.
							if ((attributeArg != null) && (!String.IsNullOrEmpty(attributeArg.Name)) && (offset != null) && (attributeArg.StartOffset == offset)) {
								// Name within attribute argument, so this should not be further resolvable to any valid symbols
								return false;
							}
							break;
						}
					case DotNetAstNodeIds.ClassDeclaration:
					case DotNetAstNodeIds.DelegateDeclaration:
					case DotNetAstNodeIds.EnumDeclaration:
					case DotNetAstNodeIds.InterfaceDeclaration:
					case DotNetAstNodeIds.StructDeclaration: {
							// Search for the nearest containing type definition and attempt to look up the
							// identifier as a member
							TypeDeclaration typeDecl = node as TypeDeclaration;
							if (typeDecl != null) {
								// Get the containing type definition
								if (this.ResolveTypeDeclaration(scopeManager, typeDecl)) {
									IResolverResultSet resultSet = scopeManager.CreateResultSet();
									if ((resultSet != null) && (resultSet.Results.Count > 0)) {
										ITypeResolverResult typeResult = resultSet.Results.FirstOrDefault() as ITypeResolverResult;
										if (typeResult != null) {
											ITypeDefinition typeDef = typeResult.Type as ITypeDefinition;
											if (typeDef != null) {
												// Search
												if (this.TryResolveNameInReflectionTypeDefinition(scopeManager, typeDef, simpleName, canContainingTypeMembersBeIgnored)) return true;
											}
										}
									}
								}

								// Do not apply any more semantic rules for the containing type definition
								canContainingTypeMembersBeIgnored = false;
							}
							break;
						}
					case DotNetAstNodeIds.NamespaceBody: {
							NamespaceBody namespaceBody = node as NamespaceBody;
							if (namespaceBody != null) {
								if ((!scopeManager.CanUnrootedSimpleNameIgnoreUsings) && (!simpleName.HasTypeArguments)) {
									// Search aliases
									if (this.TryResolveNameAsAstAlias(scopeManager, node, parentNode, simpleName.Text)) {
										return true;
									}
								}

								NamespaceDeclaration namespaceDecl = namespaceBody.Parent as NamespaceDeclaration;
								if ((namespaceDecl != null) && (namespaceDecl.Name != null)) {
									var qualifiedNameDecl = namespaceDecl.Name;
									// The lookup tries the longest prefix first and then shorter
									// ones. For namespace A.B.C it tries A.B.C, then A.B, then A,
									// and the first prefix with a match wins.
									int identifierCount = (qualifiedNameDecl.HasIdentifiers ? qualifiedNameDecl.Identifiers.Count : 1);
									while (identifierCount > 0) {
										if (this.ResolveNamespaceDeclaration(scopeManager, namespaceDecl, identifierCount--)) {
											if ((!simpleName.HasTypeArguments) && (scopeManager.FindNestedNamespace(simpleName.Text))) {
												return true;
											}

											if (scopeManager.FindType(simpleName, TypeSearchScope.Default)) {
												return true;
											}

											if ((this.CanResolveStandardModules) && (scopeManager.FindStandardModuleMember(simpleName))) {
												return true;
											}
										}
									}
								}

								// Try to resolve a using directive reference by the name used
								if ((!scopeManager.CanUnrootedSimpleNameIgnoreUsings) && (this.TryResolveNameInAstUsingDirective(scopeManager, node, parentNode, simpleName))) {
									return true;
								}
							}
							break;
						}
					case DotNetAstNodeIds.CompilationUnit: {
							if (node is CompilationUnit) {
								// Search aliases
								if ((!simpleName.HasTypeArguments) && (this.TryResolveNameAsAstAlias(scopeManager, node, parentNode, simpleName.Text))) {
									return true;
								}

								// Initialize the global namespace scope
								scopeManager.InitializeGlobalNamespaceScope();

								// Resolve the name as a nested namespace of the global scope
								if ((!simpleName.HasTypeArguments) && (scopeManager.FindNestedNamespace(simpleName.Text))) return true;

								// Try to find a type with that name
								if (scopeManager.FindType(simpleName, TypeSearchScope.Default)) return true;

								// Try to find a way to resolve the name as a member of a standard module
								if ((this.CanResolveStandardModules) && (scopeManager.FindStandardModuleMember(simpleName))) return true;

								// Try to resolve a using directive reference by the name used
								if (this.TryResolveNameInAstUsingDirective(scopeManager, node, parentNode, simpleName)) return true;
							}
							break;
						}
					default: {
							// Find name contexts
							if ((parentNode != null) && (!simpleName.HasTypeArguments)) {
								// Each remaining ancestor repeats the statement lookup, using the
								// child's start offset. That makes declarations in enclosing
								// blocks that come before the child visible.
								if (this.TryResolveNameInAstStatements(scopeManager, node, parentNode, parentNode.StartOffset, simpleName.Text)) return true;
							}

							switch (node.Id) {
								case DotNetAstNodeIds.AnonymousMethodExpression:
									if (this.TryResolveNameInAstAnonymousMethodExpression(scopeManager, node as AnonymousMethodExpression, simpleName)) return true;
									break;
								case DotNetAstNodeIds.LambdaExpression:
									if (this.TryResolveNameInAstLambdaExpression(scopeManager, node as LambdaExpression, simpleName)) return true;
									break;
							}
							break;
						}
				}
				parentNode = node;
				node = parentNode.Parent;
			}

			// Use the implicit foreach resolver results
			if (implicitForEachStatementScopeManager != null) {
				// Used only when no outer scope resolved the name. The result is a foreach
				// variable with limited type info.
				scopeManager.CopyResultsFrom(implicitForEachStatementScopeManager);
				return true;
			}

		}

		return false;
	}

}
