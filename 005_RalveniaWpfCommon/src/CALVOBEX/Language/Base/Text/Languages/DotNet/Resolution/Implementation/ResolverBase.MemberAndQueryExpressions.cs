/*
 * Works out the type of several kinds of expression node for a .NET language resolver by moving
 * the current type scope held in a ResolverScopeManager. Each ResolveAst method takes the scope
 * manager and one node, sets the scope to a native type, an anonymous type, an enumerable or the
 * result of an invocation, and returns true on success or false when the node cannot be resolved.
 * Invocations and member accesses first resolve their target through ResolveAstExpression, which
 * leaves the scope on the target, and only then narrow it by member name or overload, so that
 * order must be kept. The abstract properties let each language turn features on or off, such as
 * implicit query projections and qualified name aliases. Query expressions are walked from their
 * last operator back toward the first.
 */
namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Resolution.Implementation
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.CSharp;
	using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast;
	using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation;
	using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection;
	using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation;
	using QualifiedName = Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.QualifiedName;
	using SimpleName = Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.SimpleName;
	
	/// <summary>
	/// Class containing base functionality for language resolvers
	/// </summary>
	internal abstract partial class ResolverBase
	{
		#region Public Properties
		
		/// <summary>
		/// Returns a value indicating whether the resolver can resolve type scopes in query expression projections implicitly
		/// </summary>
		public abstract bool CanResolveImplicitQueryExpressionProjections { get; }
		
		/// <summary>
		/// Returns a value indicating whether the resolver can use qualified name aliases
		/// </summary>
		public abstract bool CanUseQualifiedNameAliases { get; }

		/// <summary>Returns whether names compare case-sensitively in the language.</summary>
		public abstract bool IsCaseSensitive { get; }

		/// <summary>Returns whether a for each loop variable without a type takes its type from the enumerated collection.</summary>
		public abstract bool CanResolveImplicitForEachStatementVariableDeclarators { get; }

		/// <summary>Returns whether child namespaces of imported namespaces can be named without qualification.</summary>
		public abstract bool CanResolveImportedChildNamespaces { get; }

		/// <summary>Returns whether types of imported namespaces can be named without qualification.</summary>
		public abstract bool CanResolveImportedTypes { get; }

		/// <summary>Returns whether members of standard modules can be named without the module name.</summary>
		public abstract bool CanResolveStandardModules { get; }

		/// <summary>Returns whether a type's type parameters are found before its nested types of the same name.</summary>
		public abstract bool CanResolveTypeParametersBeforeNestedTypes { get; }
		
		#endregion
		
		#region Protected Methods
		
		/// <summary>
		/// Gets the type of an integer literal given it's string value
		/// </summary>
		/// <param name="stringValue"></param>
		/// <returns></returns>
		protected abstract Type GetIntegerType(String stringValue);
		
		/// <summary>
		/// Gets the type of a real literal given it's string value
		/// </summary>
		/// <param name="stringValue"></param>
		/// <returns></returns>
		protected abstract Type GetRealType(String stringValue);
		
		#endregion
		
		#region Private Methods
		
		/// <summary>
		/// Resolves aggregate invocation expressions
		/// Verifies: the expression type has the correct method overload
		/// - and sets the resulting member in the scope if successful
		/// </summary>
		/// <param name="scopeManager"></param>
		/// <param name="expression"></param>
		/// <returns></returns>
		private Boolean ResolveAstInvocationExpression(ResolverScopeManager scopeManager, InvocationExpression expression)
		{
			// Smallest argument count an overload must accept; it stays 0 unless the request
			// context points at this exact invocation and carries an argument index.
			Int32 minArgumentCount;
			//fix to handle annotations;
            IDotNetContext context = scopeManager.ResolverData.OriginalRequest.Context;
            // True only at the outermost scope level (Level 0) when the request context location
            // is a C# attribute location; the invocation is then handled as an attribute usage.
            Boolean attribute = ((scopeManager.Level == 0) && 
                (context != null) &&   
                (context.Location is CSharpContextLocations.AllowAttributeContextLocation));
			if (attribute)
            {			   
                SimpleName name = expression.TargetExpression as SimpleName;
                if (name != null)
                {
                    // Appends the suffix so a target named Obsolete is looked up as
                    // ObsoleteAttribute; names already ending in Attribute (ordinal,
                    // case-sensitive compare) are left alone, so the suffix is never doubled. The
                    // AST node's Text itself is changed, so the new name stays on the node.
                    if ((name.Text != null) && !name.Text.EndsWith("Attribute", StringComparison.Ordinal))
                    {
                        name.Text+="Attribute";                        
                    }
                }
            }
			
			// The null-conditional flag is set on the scope manager before the target is resolved
			// and is not cleared here.
			if (expression.Kind == InvocationExpressionKind.NullConditional)
			{
				scopeManager.ContainsNullConditionalOperator = true;
			}

			// Resolving the target leaves the scope on whatever the call refers to; the overload
			// search below works on that scope, so nothing past this point runs if the target
			// fails.
			if (this.ResolveAstExpression(scopeManager, expression.TargetExpression))
			{
				if (attribute)
				{
                    // In a C# statement context the resolved attribute target alone is the result,
                    // and no overload search is done.
                    if (context.Kind == CSharpContextKinds.CSharpStatement) 
                    {
                        return true;
                    }
				    // Otherwise the attribute is handled like an object creation, with the type
				    // scope marked as an instance of the resolved type before the member search.
				    scopeManager.IsInObjectCreationExpression = true;
				    scopeManager.SetTypeScopeIsInstance(true);
				}
				minArgumentCount = 0;
				// Only a context aimed at this same invocation makes the argument index count: an
				// index of 2, meaning the third argument, gives a minArgumentCount of 3.
				if ((context != null) && (context.TargetExpression == expression))
				{
					if (context.ArgumentIndex.HasValue)
					{
						minArgumentCount = context.ArgumentIndex.Value + 1;
					}
				}
				// FindTypeMemberInvocation hands its candidate members to the delegate, which
				// orders them with SortMemberOverloads using the call's arguments and the captured
				// minArgumentCount; the search result becomes this method's result.
				return scopeManager.FindTypeMemberInvocation(
					delegate(IEnumerable<ITypeMemberDefinition> memberDefs)
					{
						return SortMemberOverloads(scopeManager, memberDefs, expression.Arguments, minArgumentCount);
					}
				);
			}
			// An unresolved target yields false, and no overload search is tried.
			return false;
		}
		
		
		
		/// <summary>
		/// Resolves the expression by initializing the type scope to native Boolean
		/// </summary>
		/// <param name="scopeManager"></param>
		/// <returns></returns>
		private Boolean ResolveAstIsTypeOfExpression(ResolverScopeManager scopeManager)
		{
			// An is-typeof test takes no input beyond the scope manager and always resolves to
			// Boolean.
			return scopeManager.InitializeNativeTypeScope("Boolean", true);
		}
		
		
		
		/// <summary>
		/// Resolves the expression by initializing the type scope to the anonymous function
		/// </summary>
		/// <param name="scopeManager"></param>
		/// <param name="expression"></param>
		/// <returns></returns>
		private Boolean ResolveAstLambdaExpression(ResolverScopeManager scopeManager, LambdaExpression expression)
		{
			// The lambda is turned into an anonymous function definition, which becomes the type
			// scope; any non-null node returns true, with no check on the converted definition.
			if (expression != null)
			{
                AnonymousFunctionDefinition functionDef = expression.ToAnonymousFunctionDefinition();  
                scopeManager.InitializeTypeScope(functionDef, false);
				return true;
			}
			return false;
		}
		
		
		
		/// <summary>
		/// Resolves literal expressions by initializing the type
		/// </summary>
		/// <param name="scopeManager"></param>
		/// <param name="expression"></param>
		/// <returns></returns>
		private Boolean ResolveAstLiteralExpression(ResolverScopeManager scopeManager, LiteralExpression expression)
		{
			// A null node, or any literal kind not listed in the switch, falls through to false.
			if (expression != null)
			{
				switch (expression.Kind)
				{
					case LiteralExpressionKind.Boolean:
						return scopeManager.InitializeNativeTypeScope("Boolean", true);
					
					case LiteralExpressionKind.Character:
						return scopeManager.InitializeNativeTypeScope("Char", true);
					
					case LiteralExpressionKind.DateTime:
						return scopeManager.InitializeNativeTypeScope("DateTime", true);
					
					case LiteralExpressionKind.DecimalInteger:
					case LiteralExpressionKind.HexadecimalInteger:
					case LiteralExpressionKind.OctalInteger:
					case LiteralExpressionKind.BinaryInteger:
						// The integer type is chosen by the language from the literal's text;
						// Type.Name gives the short name, so a System.Int64 result is passed on as
						// Int64, and a null result falls back to Int32.
						Type integerType = this.GetIntegerType(expression.StringValue);
						if (integerType != null)
						{
							return scopeManager.InitializeNativeTypeScope(integerType.Name, true);
						}
						return scopeManager.InitializeNativeTypeScope("Int32", true);
					
					case LiteralExpressionKind.Real:
						// Same pattern for real literals, with Double as the fallback when the
						// language returns no type.
						Type realType = this.GetRealType(expression.StringValue);
						if (realType != null)
						{
							return scopeManager.InitializeNativeTypeScope(realType.Name, true);
						}
						return scopeManager.InitializeNativeTypeScope("Double", true);
					
					// All four string forms, interpolated ones included, resolve to String.
					case LiteralExpressionKind.String:
					case LiteralExpressionKind.VerbatimString:
					case LiteralExpressionKind.InterpolatedString:
					case LiteralExpressionKind.InterpolatedVerbatimString:
						return scopeManager.InitializeNativeTypeScope("String", true);
				}
			}
			return false;
		}
		
		
		
		/// <summary>
		/// Resolves member access by calling ResolveExpression/ResolveSimpleName depending on what is being accessed
		/// </summary>
		/// <param name="scopeManager"></param>
		/// <param name="memberAccess"></param>
		/// <returns></returns>
		private Boolean ResolveAstMemberAccess(ResolverScopeManager scopeManager, MemberAccess memberAccess)
		{
			if (memberAccess != null)
			{
				switch (memberAccess.Kind)
				{
					// A base access resolves the containing type's base type into the scope. A
					// bare base with neither target nor name yields that base type, and a name is
					// then looked up on it. A missing type declaration, a failed base resolution,
					// or a target with no name all break out to false.
					case MemberAccessKind.BaseType:
						TypeDeclaration baseTypeDecl = scopeManager.Context.ContainingAstTypeDeclaration;
						if (baseTypeDecl != null)
						{
							if (ResolveBaseTypeDeclaration(scopeManager, baseTypeDecl))
							{
								if ((memberAccess.TargetExpression == null) && (memberAccess.Name == null))
								{
									return true;
								}
								if (memberAccess.Name != null)
								{
									return this.ResolveSimpleName(scopeManager, memberAccess.Name);
								}
							}
						}
						break;
					
					// These four kinds share one path: an optional prefix (global namespace or
					// alias), then the target, then the name, each step narrowing the scope left
					// by the step before.
					case MemberAccessKind.Default:
					case MemberAccessKind.NullConditional:
					case MemberAccessKind.Global:
					case MemberAccessKind.PointerDereference:
						if (memberAccess.Kind == MemberAccessKind.Global)
						{
							// global:: puts the scope on the global namespace; with nothing after
							// it, that namespace is the result.
							scopeManager.InitializeGlobalNamespaceScope();
							if ((memberAccess.TargetExpression == null) && (memberAccess.Name == null))
							{
								return true;
							}
						}
						else if (this.CanUseQualifiedNameAliases && !String.IsNullOrEmpty(memberAccess.Alias))
						{
							// An alias is consulted only when the language allows qualified name
							// aliases and Alias is non-empty; if it does not resolve, the access
							// fails with false.
							if (this.TryResolveNameAsAstAliasRecursive(scopeManager, memberAccess.Alias) == false)
							{
								break;
							}

							if ((memberAccess.TargetExpression == null)
							    && (memberAccess.Name == null))
							{
								return true;
							}
						}
						// The null-conditional flag is set on the scope manager here, before the
						// target is resolved.
						if (memberAccess.Kind == MemberAccessKind.NullConditional)
						{
							scopeManager.ContainsNullConditionalOperator = true;
						}
						// With a target and no name, the result is simply the target's scope; a
						// failed target ends in false.
						if (memberAccess.TargetExpression != null)
						{
							if (!this.ResolveAstExpression(scopeManager, memberAccess.TargetExpression))
							{
								break;
							}
							if (memberAccess.Name == null)
							{
								return true;
							}
						}
						if (memberAccess.Name != null)
						{
							// For ?. the scope is adjusted just after the target is resolved and
							// before the name is looked up; the name is then resolved against
							// whatever scope this call leaves.
							if (memberAccess.Kind == MemberAccessKind.NullConditional)
							{
								scopeManager.DereferenceNullConditionalNullable();
							}
							// ResolveSimpleName looks up the member name in the scope left by the
							// prefix or target.
							if (this.ResolveSimpleName(scopeManager, memberAccess.Name))
							{
								return true;
							}
						}
						break;
				}
			}
			return false;
		}
		
		
		
		/// <summary>
		/// Resolves the expression by initializing the type scope to native String
		/// </summary>
		/// <param name="scopeManager"></param>
		/// <returns></returns>
		private Boolean ResolveAstNameOfExpression(ResolverScopeManager scopeManager)
		{
			// A nameof expression always resolves to String.
			return scopeManager.InitializeNativeTypeScope("String", true);
		}
		
		
		
		/// <summary>
		/// Resolves object creation expressions by initializing the type scope to the type's members, or creating anonymous types
		/// Verifies:	the static member is defined in the type being resolved
		/// 		-or-	there is a matching constructor defined in the type being resolved
		/// </summary>
		/// <param name="scopeManager"></param>
		/// <param name="expression"></param>
		/// <returns></returns>
		private Boolean ResolveAstObjectCreationExpression(ResolverScopeManager scopeManager, ObjectCreationExpression expression)
		{
			Int32 minArgumentCount;
			if (expression != null)
			{				
				// The object-creation flag is set before the type name is resolved, and it stays
				// set even when resolution fails.
				scopeManager.IsInObjectCreationExpression = true;
				QualifiedName expressionType = expression.Type;
				if (expressionType != null)
				{
					// The named type is resolved into the scope and then marked as an instance,
					// because a new expression yields a value of the type and not the type itself.
					if (this.ResolveQualifiedName(scopeManager, expressionType))
					{
					    scopeManager.SetTypeScopeIsInstance(true);
					    // When there is an object or collection initializer, the constructor
					    // overload is not searched, and the instance type is the result.
					    if (expression.Initializer != null)
					    {
                            return true;
                        }
						minArgumentCount = 0;
						IDotNetContext context = scopeManager.ResolverData.OriginalRequest.Context;
						if (context != null)
						{
							// Casting both sides to object forces a reference comparison, so only
							// this exact node counts and not one that merely compares equal.
							if ((object)context.TargetExpression == (object)expression)
							{
								if (context.ArgumentIndex.HasValue)
								{
									minArgumentCount = context.ArgumentIndex.Value + 1;
								}
							}
						}
						// The constructor overload is searched the same way as for an invocation,
						// with the argument index of the context raising minArgumentCount.
						return scopeManager.FindTypeMemberInvocation(
							delegate(IEnumerable<ITypeMemberDefinition> memberDefs)
							{
								return SortMemberOverloads(scopeManager, memberDefs, expression.Arguments, minArgumentCount);
							}
						);
					}
				}
				else if (!expression.HasArguments)
				{
					// With no type and no arguments, a non-empty initializer list is read as an
					// anonymous type: for example, new { A = 1, B = "x" } gives two properties,
					// and any initializer for which no property definition is made is skipped.
					InitializerExpression initializerExpression = expression.Initializer;
					if (initializerExpression != null)
					{
						if (initializerExpression.HasInitializers)
						{
							// Test if it's an anonymous type
							AnonymousTypeDefinition anonymousTypeDef = new AnonymousTypeDefinition();
							TypeMemberDefinitionCollection memberDefs = new TypeMemberDefinitionCollection();
							foreach (Expression initializer in initializerExpression.Initializers)
							{
								PropertyDefinition propertyDef = CreateAnonymousTypePropertyDefinition(scopeManager, anonymousTypeDef, null, initializer, false, true, false);
								if (propertyDef != null)
								{
									memberDefs.Add(propertyDef);
								}
							}
							// The member collection is marked read-only once it is filled and
							// before it is attached to the anonymous type.
							memberDefs.IsReadOnlyCore = true;
							anonymousTypeDef.members = memberDefs;
							scopeManager.InitializeTypeScope(anonymousTypeDef, false);
							return true;
						}
					}
				}
			}
			return false;
		}
		
		
		
		/// <summary>
		/// Resolves the expression by resolving its child expression
		/// </summary>
		/// <param name="scopeManager"></param>
		/// <param name="expression"></param>
		/// <returns></returns>
		private Boolean ResolveAstParenthesizedExpression(ResolverScopeManager scopeManager, ParenthesizedExpression expression)
		{
			// The parentheses add nothing to the type; the result is whatever the child resolves
			// to, and a missing child gives false.
			if (expression != null)
			{
				Expression childExpression = expression.ChildExpression;
				if (childExpression != null)
				{
					return this.ResolveAstExpression(scopeManager, childExpression);
				}
			}
			return false;
		}
		
		
		
		/// <summary>
		/// Resolves the query expression by looking at types in the from clause
		/// Verifies: selects/projections, etc.
		/// - iterates backwards through the query until it finds something
		/// </summary>
		/// <param name="scopeManager"></param>
		/// <param name="expression"></param>
		/// <returns></returns>
		private Boolean ResolveAstQueryExpression(ResolverScopeManager scopeManager, QueryExpression expression)
		{
			if (expression != null)
			{
				// A query with no operators resolves to false.
				if (expression.HasQueryOperators)
				{
					// Starts true and turns false as soon as any from, group, join, let or select
					// operator is met; aggregate operators leave it alone. At the end, false means
					// the result type is wrapped with MakeEnumerable.
					Boolean isEnumerable = true;
					AnonymousTypeDefinition anonymousTypeDef = null;
					TypeMemberDefinitionCollection memberDefs = null;
					// The anonymous type and its members exist only when the language resolves
					// implicit projections, and every later use of them sits behind the same
					// property check.
					if (this.CanResolveImplicitQueryExpressionProjections)
					{
						anonymousTypeDef = new AnonymousTypeDefinition();
						memberDefs = new TypeMemberDefinitionCollection();
						anonymousTypeDef.members = memberDefs;
					}
					// Walks from the last operator back. From, let, join and aggregate only add
					// properties and move on. Group and select always end the walk, with true or
					// false, so operators before them are never visited.
					for (Int32 i = expression.QueryOperators.Count - 1; i >= 0; i--)
					{
						QueryOperator queryOperator = expression.QueryOperators[i];
						if (queryOperator != null)
						{
							switch (queryOperator.Id)
							{
								case AstIdConstants.AggregateQueryOperator:
									if (this.CanResolveImplicitQueryExpressionProjections)
									{
										AggregateQueryOperator aggregateOperator = queryOperator as AggregateQueryOperator;
										if (aggregateOperator != null)
										{
											// Each named range variable of the aggregate
											// projection becomes a property of the anonymous type;
											// the flags passed differ by operator kind and are
											// handled by CreateAnonymousTypePropertyDefinition.
											RangeVariableDeclaration projection = aggregateOperator.Projection;
											if ((projection != null) && projection.HasDeclarators)
											{
												foreach (RangeVariableDeclarator rangeVariableDeclarator in projection.Declarators)
												{
													if (rangeVariableDeclarator != null)
													{
														// A declarator without a name passes a null property
														// name.
														PropertyDefinition propertyDef = CreateAnonymousTypePropertyDefinition(scopeManager, anonymousTypeDef, (rangeVariableDeclarator.Name != null) ? rangeVariableDeclarator.Name.Text : null, rangeVariableDeclarator.Source, true, true, false);
														if (propertyDef != null)
														{
															memberDefs.Add(propertyDef);
														}
													}
												}
											}
										}
									}
									break;
								
								// Each range variable of the from clause becomes a property, so
								// later clauses and the final type can see it.
								case AstIdConstants.FromQueryOperator:
									isEnumerable = false;
									if (this.CanResolveImplicitQueryExpressionProjections)
									{
										FromQueryOperator fromOperator = queryOperator as FromQueryOperator;
										if (fromOperator != null)
										{
											if (fromOperator.HasDeclarators)
											{
												foreach (RangeVariableDeclarator rangeVariableDeclarator in fromOperator.Declarators)
												{
													if (rangeVariableDeclarator != null)
													{
														PropertyDefinition propertyDef = CreateAnonymousTypePropertyDefinition(scopeManager, anonymousTypeDef, (rangeVariableDeclarator.Name != null) ? rangeVariableDeclarator.Name.Text : null, rangeVariableDeclarator.Source, false, true, true);
														if (propertyDef != null)
														{
															memberDefs.Add(propertyDef);
														}
													}
												}
											}
										}
									}
									break;
								
								// Group ends the walk in every case. With implicit projections and
								// a projection that has declarators, the group type is built into
								// the anonymous type and then wrapped as an enumerable. Every
								// other case handled here returns false.
								case AstIdConstants.GroupQueryOperator:
									isEnumerable = false;
									GroupQueryOperator groupOperator = queryOperator as GroupQueryOperator;
									if (groupOperator != null)
									{
										if (this.CanResolveImplicitQueryExpressionProjections)
										{
											if (groupOperator.Projection != null)
											{
												if (groupOperator.Projection.HasDeclarators)
												{
													this.CreateTypeDefinitionForQueryExpressionGroup(scopeManager, groupOperator, anonymousTypeDef, memberDefs);
													ITypeDefinition enumerable = this.MakeEnumerable(scopeManager, anonymousTypeDef);
													if (enumerable != null)
													{
														scopeManager.InitializeTypeScope(enumerable, false);
														scopeManager.SetTypeScopeIsInstance(true);
														return true;
													}
												}
											}
										}
										else
										{
											// Without implicit projections, only a group with no
											// projection is handled. It needs exactly one source
											// declarator for the element type and exactly one key
											// declarator for the key type, or it returns false.
											if (groupOperator.Projection == null)
											{
												ITypeDefinition elementTypeDef = null;
												if ((groupOperator.Source != null) && groupOperator.Source.HasDeclarators && (groupOperator.Source.Declarators.Count == 1))
												{
													RangeVariableDeclarator rangeVariableDeclarator = groupOperator.Source.Declarators.FirstOrDefault();
													if (rangeVariableDeclarator != null)
													{
														elementTypeDef = this.ResolveToTypeDefinition(scopeManager, rangeVariableDeclarator.Source);
													}
												}
												if (elementTypeDef != null)
												{
													ITypeDefinition keyTypeDef = null;
													if ((groupOperator.Key != null) && groupOperator.Key.HasDeclarators && (groupOperator.Key.Declarators.Count == 1))
													{
														RangeVariableDeclarator rangeVariableDeclarator = groupOperator.Key.Declarators.FirstOrDefault();
														if (rangeVariableDeclarator != null)
														{
															keyTypeDef = this.ResolveToTypeDefinition(scopeManager, rangeVariableDeclarator.Source);
														}
													}
													if (keyTypeDef != null)
													{
														// The element type is made into a grouping by the
														// key type and then into an enumerable of groupings,
														// the shape a group-by query yields.
														ITypeReference groupingTypeRef = elementTypeDef.MakeGrouping(keyTypeDef ?? TypeReference.SystemObject);
														if (groupingTypeRef != null)
														{
															groupingTypeRef = groupingTypeRef.MakeEnumerable();
															if (groupingTypeRef != null)
															{
																// A member definition that contains the operator is
																// built so the grouping type reference can be
																// resolved to a definition in the right context.
																ITypeMemberDefinition containingMemberDef = this.CreateContainingTypeMemberDefinition(scopeManager, queryOperator);
																ITypeDefinition groupingTypeDef = this.ResolveToTypeDefinition(scopeManager, containingMemberDef, groupingTypeRef);
																if (groupingTypeDef != null)
																{
																	scopeManager.InitializeTypeScope(groupingTypeDef, false);
																	scopeManager.SetTypeScopeIsInstance(true);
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
								
								case AstIdConstants.JoinQueryOperator:
									isEnumerable = false;
									if (this.CanResolveImplicitQueryExpressionProjections)
									{
										JoinQueryOperator joinOperator = queryOperator as JoinQueryOperator;
										// Join clauses chain through ChildJoin, so each nested
										// join in the chain adds its own range variable as a
										// property.
										while (joinOperator != null)
										{
											RangeVariableDeclarator rangeVariableDeclarator = joinOperator.Declarator;
											if (rangeVariableDeclarator != null)
											{
												PropertyDefinition propertyDef = CreateAnonymousTypePropertyDefinition(scopeManager, anonymousTypeDef, (rangeVariableDeclarator.Name != null) ? rangeVariableDeclarator.Name.Text : null, rangeVariableDeclarator.Source, false, true, true);
												if (propertyDef != null)
												{
													memberDefs.Add(propertyDef);
												}
											}
											joinOperator = joinOperator.ChildJoin;
										}
									}
									break;
								
								case AstIdConstants.LetQueryOperator:
									isEnumerable = false;
									if (this.CanResolveImplicitQueryExpressionProjections)
									{
										// Each let variable becomes a property, alongside the
										// range variables of the other clauses.
										LetQueryOperator letOperator = queryOperator as LetQueryOperator;
										if (letOperator != null)
										{
											RangeVariableDeclaration projection = letOperator.Projection;
											if (projection != null)
											{
												if (projection.HasDeclarators)
												{
													foreach (RangeVariableDeclarator rangeVariableDeclarator in projection.Declarators)
													{
														if (rangeVariableDeclarator != null)
														{
															PropertyDefinition propertyDef = CreateAnonymousTypePropertyDefinition(scopeManager, anonymousTypeDef, (rangeVariableDeclarator.Name != null) ? rangeVariableDeclarator.Name.Text : null, rangeVariableDeclarator.Source, false, true, false);
															if (propertyDef != null)
															{
																memberDefs.Add(propertyDef);
															}
														}
													}
												}
											}
										}
									}
									break;

								// Select ends the walk in every case.
								case AstIdConstants.SelectQueryOperator:
									isEnumerable = false;
									SelectQueryOperator selectOperator = queryOperator as SelectQueryOperator;
									if (selectOperator != null)
									{
										if ((selectOperator.Projection != null) && selectOperator.Projection.HasDeclarators)
										{
											if (this.CanResolveImplicitQueryExpressionProjections)
											{
												// Members already gathered come from operators
												// placed after this select. The select's variables
												// are then added, the collection is frozen, and the
												// result is wrapped as an enumerable.
												if (memberDefs.Count > 0)
												{
													foreach (RangeVariableDeclarator rangeVariableDeclarator in selectOperator.Projection.Declarators)
													{
														if (rangeVariableDeclarator != null)
														{
															PropertyDefinition propertyDef = CreateAnonymousTypePropertyDefinition(scopeManager, anonymousTypeDef, (rangeVariableDeclarator.Name != null) ? rangeVariableDeclarator.Name.Text : null, rangeVariableDeclarator.Source, false, true, false);
															if (propertyDef != null)
															{
																memberDefs.Add(propertyDef);
															}
														}
													}
													memberDefs.IsReadOnlyCore = true;
													ITypeDefinition enumerable = this.MakeEnumerable(scopeManager, anonymousTypeDef);
													if (enumerable != null)
													{
														scopeManager.InitializeTypeScope(enumerable, false);
														scopeManager.SetTypeScopeIsInstance(true);
														return true;
													}
												}
												else
												{
													// With no gathered members, the select's declarators
													// alone build the result type.
													ITypeDefinition selectTypeDef = this.CreateTypeDefinitionForRangeVariables(scopeManager, selectOperator.Projection.Declarators, true);
													if (selectTypeDef != null)
													{
														scopeManager.InitializeTypeScope(selectTypeDef, false);
														scopeManager.SetTypeScopeIsInstance(true);
														return true;
													}
												}
											}
											else
											{
												// Without implicit projections, only a single
												// unnamed projection, such as select x.Name, is
												// handled; a named projection or several projections
												// give false.
												if (selectOperator.Projection.Declarators.Count == 1)
												{
													RangeVariableDeclarator rangeVariableDeclarator = selectOperator.Projection.Declarators.FirstOrDefault();
													if (rangeVariableDeclarator != null)
													{
														if ((rangeVariableDeclarator.Name == null) || String.IsNullOrEmpty(rangeVariableDeclarator.Name.Text))
														{
															ITypeDefinition selectTypeDef = this.CreateTypeDefinitionForRangeVariables(scopeManager, selectOperator.Projection.Declarators, true);
															if (selectTypeDef != null)
															{
																scopeManager.InitializeTypeScope(selectTypeDef, false);
																scopeManager.SetTypeScopeIsInstance(true);
																return true;
															}
														}
													}
												}
											}
										}
									}
									return false;
							}
						}
					}
					// Reached only when no select or group ended the walk, so the type is built
					// from the members gathered along the way. One member yields its own return
					// type, and several yield the anonymous type. Either is wrapped as an
					// enumerable unless isEnumerable is still true. For example, a from plus a let
					// with no select gives an enumerable of an anonymous type with two properties.
					if (this.CanResolveImplicitQueryExpressionProjections)
					{
						if (memberDefs.Count > 0)
						{
							if (memberDefs.Count == 1)
							{
								// A single member whose return type is not an ITypeDefinition
								// leads to false.
								ITypeDefinition resultTypeDef = memberDefs[0].ReturnType as ITypeDefinition;
								if (resultTypeDef != null)
								{
									if (isEnumerable == false)
									{
										resultTypeDef = this.MakeEnumerable(scopeManager, resultTypeDef);
									}
									if (resultTypeDef != null)
									{
										scopeManager.InitializeTypeScope(resultTypeDef, false);
										scopeManager.SetTypeScopeIsInstance(true);
										return true;
									}
								}
							}
							else
							{
								// The collection is frozen before the anonymous type is used as
								// the result.
								memberDefs.IsReadOnlyCore = true;
								ITypeDefinition resultTypeDef = isEnumerable ? anonymousTypeDef : this.MakeEnumerable(scopeManager, anonymousTypeDef);
								if (resultTypeDef != null)
								{
									scopeManager.InitializeTypeScope(resultTypeDef, false);
									scopeManager.SetTypeScopeIsInstance(true);
									return true;
								}
							}
						}
					}
				}
			}
			return false;
		}
		
		
		
		/// <summary>
		/// Resolves the inner expression and then initializes the scope to its return type
		/// Verifies: the expression can be resolved to a type
		/// </summary>
		/// <param name="scopeManager"></param>
		/// <param name="expression"></param>
		/// <returns></returns>
		private Boolean ResolveAstReturnTypeExpression(ResolverScopeManager scopeManager, ReturnTypeExpression expression)
		{
			if (expression != null)
			{
				Expression childExpression = expression.ChildExpression;
				// The child is resolved first, and the scope then moves to its return type; a
				// missing or unresolved child gives false.
				if ((childExpression != null) && this.ResolveAstExpression(scopeManager, childExpression))
				{
					scopeManager.InitializeReturnTypeScope();
					return true;
				}
			}
			return false;
		}
		
		
		
		/// <summary>
		/// Resolves the expression by initializing the type scope to native Int32
		/// </summary>
		/// <param name="scopeManager"></param>
		/// <returns></returns>
		private Boolean ResolveAstSizeOfExpression(ResolverScopeManager scopeManager)
		{
			// A sizeof expression always resolves to Int32.
			return scopeManager.InitializeNativeTypeScope("Int32", true);
		}
		
		#endregion
	}
}
