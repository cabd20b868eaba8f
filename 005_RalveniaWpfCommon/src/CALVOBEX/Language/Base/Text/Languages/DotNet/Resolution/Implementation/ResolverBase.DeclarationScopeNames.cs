using ActiproSoftware.Text;
using ActiproSoftware.Text.Parsing;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Resolution.Implementation {
	/// <summary>
	/// Provides a base class for result resolution.
	/// </summary>
	internal abstract partial class ResolverBase : IResolver {

		/// <summary>Resolves the result for the <see cref="TypeDeclaration"/> is a base type declaration.</summary>
		/// <param name="scopeManager">The <see cref="ResolverScopeManager"/>.</param>
		/// <param name="typeDecl">The type declaration.</param>
		/// <returns>
		/// <c>true</c> if the <paramref name="typeDecl"/> AST node was resolved in the <paramref name="scopeManager"/> context;
		/// otherwise <c>false</c>.
		/// </returns>
		private bool ResolveBaseTypeDeclaration(ResolverScopeManager scopeManager, TypeDeclaration typeDecl) {
			// Resolves the declared type itself first so its first base type can be looked up, for
			// example for "base." member access.
			if (!this.ResolveTypeDeclaration(scopeManager, typeDecl, true)) return false;

			var resultSet = scopeManager.CreateResultSet(true);
			if ((resultSet == null) || (resultSet.Results.Count == 0)) return false;

			var typeResult = resultSet.Results[0] as ITypeResolverResult;
			if (typeResult == null) return false;
			var resolvedType = typeResult.Type as ITypeDefinition;
			// Only classes and structures declare a base class that members can be taken from;
			// interfaces, enums and delegates are rejected.
			if ((resolvedType == null) || ((resolvedType.Kind != TypeDefinitionKind.Class) && (resolvedType.Kind != TypeDefinitionKind.Structure))) return false;

			// The first base type is taken as the base class candidate; it is checked below to be
			// a class, so a first entry naming an interface makes this fail.
			var baseTypeReference = resolvedType.BaseTypes.FirstOrDefault();
			if (baseTypeReference == null) return false;

			ITypeDefinition resolvedPartialType = null;
			// A merged partial type has base types spread over its parts; the part that declares
			// the base type is used so the reference resolves with that part's usings and scope.
			if (resolvedType is MergedTypeDefinition mergedType) {
				// The partial type list is shared, so it is read under its lock.
				lock (mergedType.SyncRoot) {
					foreach (var partialType in mergedType.PartialTypes) {
						if (partialType != null) {
							if (partialType.BaseTypes.Contains(baseTypeReference)) {
								resolvedPartialType = partialType;
								break;
							}
						}
					}
				}
			}

			resolvedType = this.ResolveToTypeDefinition(scopeManager, resolvedPartialType ?? resolvedType, baseTypeReference, false);
			// The resolved base must be a class; a base naming an interface or unresolved type
			// gives no base scope.
			if ((resolvedType == null) || (resolvedType.Kind != TypeDefinitionKind.Class)) return false;

			scopeManager.InitializeTypeScope(resolvedType, false);
			// Members are looked up on an instance, as with "base." access.
			scopeManager.SetTypeScopeIsInstance(true);
			scopeManager.SetTypeScopeIsBaseTypeReference();
			return true;
		}

		/// <summary>Resolves the result for the <see cref="TypeDeclaration"/>.</summary>
		/// <param name="scopeManager">The <see cref="ResolverScopeManager"/>.</param>
		/// <param name="typeDecl">The type declaration.</param>
		/// <param name="isInstance">A value indicating whether the type declaration is an instance type; otherwise <c>null</c> to use the default.</param>
		/// <returns>
		/// <c>true</c> if the <paramref name="typeDecl"/> AST node was resolved in the <paramref name="scopeManager"/> context;
		/// otherwise <c>false</c>.
		/// </returns>
		private bool ResolveTypeDeclaration(ResolverScopeManager scopeManager, TypeDeclaration typeDecl, bool? isInstance = null) {
			if (typeDecl != null) {
				var name = typeDecl.GetAstQualifiedName();
				if (name != null) {
					// The name is resolved from the declaration's parent so the type's own members
					// do not shadow its name.
					var nameScopeManager = scopeManager.Clone(typeDecl.Parent);
					var result = this.ResolveQualifiedName(nameScopeManager, name);
					if (result) {
						scopeManager.CopyResultsFrom(nameScopeManager);
						// A null value keeps the default instance setting of the scope.
						scopeManager.SetTypeScopeIsInstance(isInstance);
					}
					return result;
				}
			}
			return false;
		}

		/// <summary>Attempts to resolve the specified name as an AST alias, when the declaration is the compilation unit.</summary>
		/// <param name="scopeManager">The <see cref="ResolverScopeManager"/>.</param>
		/// <param name="containingAstNode">The AST node containing the <paramref name="astNode"/> to resolve.</param>
		/// <param name="astNode">The AST node being resolved.</param>
		/// <param name="alias">The string value to try to resolve.</param>
		/// <returns>
		/// <c>true</c> if the name was resolved in the <paramref name="scopeManager"/> context; otherwise <c>false</c>.
		/// </returns>
		private bool TryResolveNameAsAstAlias(ResolverScopeManager scopeManager, IAstNode containingAstNode, IAstNode astNode, string alias) {
			if (containingAstNode != null) {
				IEnumerable<IAstNode> childNodes = null;
				switch (containingAstNode.Id) {
					// Only compilation units and namespace bodies hold using and extern alias
					// directives; any other node yields no aliases.
					case 10023: // CompilationUnit
						var compilationUnit = containingAstNode as CompilationUnit;
						if (compilationUnit != null) childNodes = compilationUnit.Members;
						break;
					case 10081: // NamespaceBody
						var namespaceBody = containingAstNode as NamespaceBody;
						if (namespaceBody != null) childNodes = namespaceBody.Members;
						break;
				}

				if (childNodes != null) {
					foreach (var child in childNodes) {
						if (child != null) {
							// Stopping here keeps directives that follow the current member out of
							// scope, since a using or extern alias only applies to members after
							// it in the same body.
							if (child == astNode) break;
							switch (child.Id) {
								case 10050: // ExternalAliasDirectiveSection
									var externalAliasSection = child as ExternalAliasDirectiveSection;
									// Extern aliases refer to referenced assemblies, so without a
									// project assembly there is nothing to look them up in.
									if ((externalAliasSection != null) && (externalAliasSection.HasDirectives) && (this.ProjectAssembly != null)) {
										foreach (var directive in externalAliasSection.Directives) {
											if ((directive != null) && (directive.Alias != null) && this.AreStringsEqual(directive.Alias, alias)) {
												// The extern alias wins only if it appears before
												// the node being resolved; the loop stops at that
												// node, so directives declared after it are ignored.
												var nestedScopeManager = scopeManager.Clone(containingAstNode);
												var result = nestedScopeManager.InitializeGlobalNamespaceScopeForExternalAliasDirective(alias);
												if (result) {
													scopeManager.CopyResultsFrom(nestedScopeManager);
												}
												return result;
											}
										}
									}
									break;
								case 10143: // UsingDirectiveSection
									var usingSection = child as UsingDirectiveSection;
									if ((usingSection != null) && (usingSection.HasDirectives)) {
										foreach (var directive in usingSection.Directives) {
											if ((directive != null) && (directive.Alias != null) && this.AreStringsEqual(directive.Alias, alias)) {
												var nestedScopeManager = scopeManager.Clone(containingAstNode);
												// The alias target is a fully written name, so other
												// using directives must not be applied to its first
												// part; otherwise an alias such as "using A = B.C"
												// could bind "B" through another using.
												nestedScopeManager.CanUnrootedSimpleNameIgnoreUsings = true;
												var result = this.ResolveQualifiedName(nestedScopeManager, directive.Name);
												if (result) {
													scopeManager.CopyResultsFrom(nestedScopeManager);
												}
												return result;
											}
										}
									}
									break;
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>Attempts to resolve the specified name as an AST alias, when the declaration is the compilation unit.</summary>
		/// <param name="scopeManager">The <see cref="ResolverScopeManager"/>.</param>
		/// <param name="alias">The string value to try to resolve.</param>
		/// <returns>
		/// <c>true</c> if the name was resolved in the <paramref name="scopeManager"/> context; otherwise <c>false</c>.
		/// </returns>
		private bool TryResolveNameAsAstAliasRecursive(ResolverScopeManager scopeManager, string alias) {
			var containingAstNode = scopeManager.Context.ContainingAstNode;
			var prevAstNode = containingAstNode;
			while (containingAstNode != null) {
				// Each step passes the child just left so the search in the parent stops at it; on
				// the first pass both are the same node, which holds no directives before itself.
				if (this.TryResolveNameAsAstAlias(scopeManager, containingAstNode, prevAstNode, alias)) return true;
				prevAstNode = containingAstNode;
				containingAstNode = prevAstNode.Parent;
			}
			return false;
		}

		/// <summary>Attempts to resolve the specified name in the specified <see cref="AccessorDeclaration"/>.</summary>
		/// <param name="scopeManager">The <see cref="ResolverScopeManager"/>.</param>
		/// <param name="containingAstNode">The AST node containing the <paramref name="simpleName"/> to resolve.</param>
		/// <param name="simpleName">The name being resolved.</param>
		/// <returns>
		/// <c>true</c> if the name was resolved in the <paramref name="scopeManager"/> context; otherwise <c>false</c>.
		/// </returns>
		private bool TryResolveNameInAstAccessorDeclaration(ResolverScopeManager scopeManager, IAstNode containingAstNode, ISimpleName simpleName) {
			if (!simpleName.HasTypeArguments) {
				var accessorDecl = containingAstNode as AccessorDeclaration;
				if ((accessorDecl != null) && (accessorDecl.Kind == AccessorKind.Set)) {
					// A set accessor's implicit parameter is named "value" unless an explicit
					// parameter with a non-empty name is declared.
					var name = "value";
					if ((accessorDecl.Parameters.Count > 0) && (accessorDecl.Parameters[0] != null) && (accessorDecl.Parameters[0].Name != null)) {
						var paramName = accessorDecl.Parameters[0].Name.Text;
						if (!String.IsNullOrEmpty(paramName)) name = paramName;
					}
					if (this.AreStringsEqual(name, simpleName.Text)) {
						// The accessor's parent is the accessor list, whose parent is the
						// property.
						var node = accessorDecl.Parent;
						if (node != null) {
							var propertyDecl = node.Parent as PropertyDeclaration;
							if (propertyDecl != null) {
								var propertyMember = this.CreateTypeMemberDefinition(scopeManager, propertyDecl);
								if (propertyMember != null) {
									var parameter = new ParameterDefinition() {
										declaringMember = propertyMember, name = name, type = propertyMember.ReturnType
									};
									scopeManager.InitializeParameterScope(parameter);
									return true;
								}
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>Attempts to resolve the specified name in the specified <see cref="AnonymousMethodExpression"/>.</summary>
		/// <param name="scopeManager">The <see cref="ResolverScopeManager"/>.</param>
		/// <param name="astNode">The AST node being resolved.</param>
		/// <param name="simpleName">The name being resolved.</param>
		/// <returns>
		/// <c>true</c> if the name was resolved in the <paramref name="scopeManager"/> context; otherwise <c>false</c>.
		/// </returns>
		private bool TryResolveNameInAstAnonymousMethodExpression(ResolverScopeManager scopeManager, AnonymousMethodExpression astNode, ISimpleName simpleName) {
			if ((astNode != null) && (astNode.HasParameters)) return this.TryResolveNameInAstLambdaExpressionCore(scopeManager, astNode, astNode.Parameters, simpleName);
			return false;
		}

		/// <summary>Attempts to resolve the specified name in the specified <see cref="CatchClause"/>.</summary>
		/// <param name="scopeManager">The <see cref="ResolverScopeManager"/>.</param>
		/// <param name="containingAstNode">The AST node containing the <paramref name="simpleName"/> to resolve.</param>
		/// <param name="astNode">The AST node being resolved.</param>
		/// <param name="simpleName">The name being resolved.</param>
		/// <returns>
		/// <c>true</c> if the name was resolved in the <paramref name="scopeManager"/> context; otherwise <c>false</c>.
		/// </returns>
		private bool TryResolveNameInAstCatchClause(ResolverScopeManager scopeManager, IAstNode containingAstNode, IAstNode astNode, ISimpleName simpleName) {
			if (!simpleName.HasTypeArguments) {
				var catchClause = containingAstNode as CatchClause;
				// The catch variable is only in scope within the catch block, not in the exception
				// type or filter.
				if ((catchClause != null) && (catchClause.CatchBlock == astNode)) {
					if (this.TryResolveNameInAstVariableDeclarator(scopeManager, catchClause.Parent, catchClause.VariableDeclarator, simpleName.Text, null, false, out _)) return true;
				}
			}
			return false;
		}

		/// <summary>Attempts to resolve the specified name in the specified <see cref="ConstructorDeclaration"/>.</summary>
		/// <param name="scopeManager">The <see cref="ResolverScopeManager"/>.</param>
		/// <param name="containingAstNode">The AST node containing the <paramref name="simpleName"/> to resolve.</param>
		/// <param name="astNode">The AST node being resolved.</param>
		/// <param name="simpleName">The name being resolved.</param>
		/// <returns>
		/// <c>true</c> if the name was resolved in the <paramref name="scopeManager"/> context; otherwise <c>false</c>.
		/// </returns>
		private bool TryResolveNameInAstConstructorDeclaration(ResolverScopeManager scopeManager, IAstNode containingAstNode, IAstNode astNode, ISimpleName simpleName) {
			if (!simpleName.HasTypeArguments) {
				var constructorDecl = containingAstNode as ConstructorDeclaration;
				// Constructor parameters are only visible in the body, not in initializers or
				// attributes.
				if ((constructorDecl != null) && (constructorDecl.HasParameters) && (constructorDecl.Body == astNode)) {
					if (this.TryResolveNameInAstParameterDeclaration(scopeManager, constructorDecl, constructorDecl.Parameters, simpleName.Text)) return true;
				}
			}
			return false;
		}

		/// <summary>Attempts to resolve the specified name in the specified <see cref="ForEachStatement"/>.</summary>
		/// <param name="scopeManager">The <see cref="ResolverScopeManager"/>.</param>
		/// <param name="containingAstNode">The AST node containing the <paramref name="simpleName"/> to resolve.</param>
		/// <param name="astNode">The AST node being resolved.</param>
		/// <param name="simpleName">The name being resolved.</param>
		/// <returns>
		/// <c>true</c> if the name was resolved in the <paramref name="scopeManager"/> context; otherwise <c>false</c>.
		/// </returns>
		private bool TryResolveNameInAstForEachStatement(ResolverScopeManager scopeManager, IAstNode containingAstNode, IAstNode astNode, ISimpleName simpleName, out bool isObjectFallback) {
			isObjectFallback = false;
			if (!simpleName.HasTypeArguments) {
				var forEachStatement = containingAstNode as ForEachStatement;
				if ((forEachStatement != null) && (forEachStatement.ChildStatement == astNode)) {
					if (forEachStatement.ElementExpression is VariableDeclarationExpression variableDecl) {
						foreach (var declarator in variableDecl.Declarators) {
							// A foreach variable with no written type is resolved from the
							// enumerable expression only when implicit resolution is enabled.
							var isTypeSpecifiedOrResolveImplicitVariable = this.CanResolveImplicitForEachStatementVariableDeclarators || (declarator.Type != null);
							if (this.TryResolveNameInAstVariableDeclarator(scopeManager, forEachStatement.Parent, declarator, simpleName.Text, forEachStatement.EnumerableExpression, isTypeSpecifiedOrResolveImplicitVariable, out isObjectFallback)) return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>Attempts to resolve the specified name in the specified <see cref="ForStatement"/>.</summary>
		/// <param name="scopeManager">The <see cref="ResolverScopeManager"/>.</param>
		/// <param name="containingAstNode">The AST node containing the <paramref name="simpleName"/> to resolve.</param>
		/// <param name="astNode">The AST node being resolved.</param>
		/// <param name="simpleName">The name being resolved.</param>
		/// <returns>
		/// <c>true</c> if the name was resolved in the <paramref name="scopeManager"/> context; otherwise <c>false</c>.
		/// </returns>
		private bool TryResolveNameInAstForStatement(ResolverScopeManager scopeManager, IAstNode containingAstNode, IAstNode astNode, ISimpleName simpleName) {
			if (!simpleName.HasTypeArguments) {
				if (containingAstNode is ForStatement forStatement) {
					if (forStatement.HasInitializerExpressions) {
						// Inside the loop body every initializer variable is in scope; outside the
						// body, such as in the condition or iterator, the caret must lie past all
						// initializers before their names are visible.
						var astContextOverride = forStatement.ChildStatement == astNode;
						if (!astContextOverride) {
							// The request caret is preferred over the node start, because while
							// typing the node being resolved may not yet reach the caret.
							int? caretOffset = null;
							var request = scopeManager.ResolverData.OriginalRequest;
							if ((request != null) && (request.Context != null) && (request.Context.TargetSnapshotOffset != null)) {
								caretOffset = request.Context.TargetSnapshotOffset.Value.Offset;
							}
							if (caretOffset == null) caretOffset = astNode?.StartOffset;
							if (caretOffset != null) {
								astContextOverride = true;
								foreach (var expression in forStatement.InitializerExpressions) {
									if (expression != null) {
										// If any initializer ends at or after the caret, the caret
										// is still inside the initializer list and its declared
										// names are not yet visible.
										if ((expression.EndOffset != null) && (expression.EndOffset.Value >= caretOffset.Value)) {
											astContextOverride = false;
											break;
										}
									}
								}
							}
						}
						if (astContextOverride) {
							foreach (var expression in forStatement.InitializerExpressions) {
								VariableDeclarationExpression variableDecl = expression as VariableDeclarationExpression;
								// Declarations written as the left side of an assignment are also
								// accepted as for variables.
								if (variableDecl == null) {
									// Allow var names from assignment too...
									var assignmentExpression = expression as AssignmentExpression;
									if (assignmentExpression != null) {
										variableDecl = assignmentExpression.LeftExpression as VariableDeclarationExpression;
									}
								}
								if (variableDecl != null) {
									foreach (var declarator in variableDecl.Declarators) {
										if (this.TryResolveNameInAstVariableDeclarator(scopeManager, forStatement.Parent, declarator, simpleName.Text, null, false, out var isObjectFallback)) {
											// A for variable is always reported as an object
											// fallback, since its declarator is resolved without
											// an initializer expression to infer a type from.
											isObjectFallback = true;
											return true;
										}
									}
								}
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>Attempts to resolve the specified name in the specified <see cref="LambdaExpression"/>.</summary>
		/// <param name="scopeManager">The <see cref="ResolverScopeManager"/>.</param>
		/// <param name="astNode">The AST node being resolved.</param>
		/// <param name="simpleName">The name being resolved.</param>
		/// <returns>
		/// <c>true</c> if the name was resolved in the <paramref name="scopeManager"/> context; otherwise <c>false</c>.
		/// </returns>
		private bool TryResolveNameInAstLambdaExpression(ResolverScopeManager scopeManager, LambdaExpression astNode, ISimpleName simpleName) {
			if ((astNode != null) && (astNode.HasParameters)) return this.TryResolveNameInAstLambdaExpressionCore(scopeManager, astNode, astNode.Parameters, simpleName);
			return false;
		}

		/// <summary>Attempts to resolve the specified name in the specified lambda expression.</summary>
		/// <param name="scopeManager">The <see cref="ResolverScopeManager"/>.</param>
		/// <param name="astNode">The lambda expression AST node being resolved.</param>
		/// <param name="parameters">The parameters.</param>
		/// <param name="simpleName">The name being resolved.</param>
		/// <returns>
		/// <c>true</c> if the name was resolved in the <paramref name="scopeManager"/> context; otherwise <c>false</c>.
		/// </returns>
		private bool TryResolveNameInAstLambdaExpressionCore(ResolverScopeManager scopeManager, IAstNode astNode, IList<ParameterDeclaration> parameters, ISimpleName simpleName) {
			if (!simpleName.HasTypeArguments) {
				if (parameters != null) {
					for (var i = 0; i < parameters.Count; i++) {
						var parameter = parameters[i];
						if ((parameter != null) && (parameter.Name != null) && (this.AreStringsEqual(parameter.Name.Text, simpleName.Text))) {
							var methodParam = new ParameterDefinition() { name = parameter.Name.Text };
							// By-reference and output modifiers are kept so the parameter reports
							// the same passing mode as its declaration.
							if ((parameter.Modifiers & ParameterModifiers.ByReference) == ParameterModifiers.ByReference) methodParam.flags |= ParameterDefinition.Flags.IsByReference;
							if ((parameter.Modifiers & ParameterModifiers.Output) == ParameterModifiers.Output) methodParam.flags |= ParameterDefinition.Flags.IsOutput;
							if (parameter.Type != null) {
								var containingType = this.CreateContainingTypeMemberDefinition(scopeManager, astNode);
								methodParam.type = parameter.Type.CreateTypeReference();
								var resolvedType = this.ResolveToTypeDefinition(scopeManager, containingType, methodParam.type);
								if (resolvedType != null) {
									methodParam.type = resolvedType;
								}
							}
							else if ((astNode.Id == 10070) && (astNode.Parent != null)) {
								methodParam.type = this.GetAstTargetTypeDefinition(scopeManager, astNode, i);
							}
							// Parameters with no known type fall back to object so the name still
							// resolves.
							if (methodParam.type == null) methodParam.type = TypeReference.SystemObject;
							scopeManager.InitializeParameterScope(methodParam);
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>Attempts to resolve the specified name in the specified <see cref="MethodDeclaration"/>.</summary>
		/// <param name="scopeManager">The <see cref="ResolverScopeManager"/>.</param>
		/// <param name="containingAstNode">The AST node containing the <paramref name="simpleName"/> to resolve.</param>
		/// <param name="astNode">The AST node being resolved.</param>
		/// <param name="simpleName">The name being resolved.</param>
		/// <returns>
		/// <c>true</c> if the name was resolved in the <paramref name="scopeManager"/> context; otherwise <c>false</c>.
		/// </returns>
		private bool TryResolveNameInAstMethodDeclaration(ResolverScopeManager scopeManager, IAstNode containingAstNode, IAstNode astNode, ISimpleName simpleName) {
			if (!simpleName.HasTypeArguments) {
				var methodDecl = containingAstNode as MethodDeclaration;
				if (methodDecl != null) {
					// Method parameters are only visible in the body; type parameters, checked
					// next, are visible anywhere in the declaration.
					if ((methodDecl.HasParameters) && (methodDecl.Body == astNode)) {
						if (this.TryResolveNameInAstParameterDeclaration(scopeManager, methodDecl, methodDecl.Parameters, simpleName.Text)) return true;
					}
					if (methodDecl.HasTypeParameters) {
						for (var i = 0; i < methodDecl.TypeParameters.Count; i++) {
							var typeParameter = methodDecl.TypeParameters[i];
							if ((typeParameter != null) && (this.AreStringsEqual(typeParameter.Name, simpleName.Text))) {
								var methodMember = this.CreateTypeMemberDefinition(scopeManager, methodDecl);
								ITypeParameter resolvedTypeParameter = null;
								// The index matches the type parameter to the member's list; if
								// the member is missing or shorter, a null type parameter still
								// marks the name as a type.
								if ((methodMember != null) && (i < methodMember.TypeParameters.Count)) {
									resolvedTypeParameter = methodMember.TypeParameters[i];
								}
								scopeManager.InitializeTypeScope(resolvedTypeParameter, false);
								return true;
							}
						}
					}
				}
			}
			return false;
		}
	}
}
