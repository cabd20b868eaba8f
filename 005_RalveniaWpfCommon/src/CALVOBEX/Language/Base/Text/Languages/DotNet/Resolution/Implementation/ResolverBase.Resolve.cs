/*
 * Resolves .NET names and expressions to namespaces, types and members, for use from the rest of
 * the resolver class. Resolve locks, creates one ResolverData per request and a
 * ResolverScopeManager rooted at the request's AST node, then turns the resolved scope into a
 * result set. Qualified names are resolved identifier by identifier through ResolveSimpleName. It
 * tries the surrounding reflection or AST context first, then falls back to the global namespace,
 * the project assembly, nested namespaces and referenced assemblies. Cloned scope managers share
 * that ResolverData, so its caches of base types, resolved expressions and failed names live for
 * one request.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Resolution.Implementation
{
	internal abstract partial class ResolverBase : IResolver
	{
		public IProjectAssembly ProjectAssembly { get; private set; }

		/// <summary>
		/// Throws only on a null request and never returns null; every path that produces no
		/// results falls through to an empty ResolverResultSet.
		/// </summary>
		public IResolverResultSet Resolve(IResolverRequest request)
		{
			if (request == null)
				throw new ArgumentNullException("request");

			IResolverResultSet results = null;
			ResolverData resolverData = new ResolverData(this, request);

			// Uses the ambient repository's SyncRoot when there is one, so every resolver using
			// that repository is serialized on the same lock; otherwise only calls on this
			// resolver are serialized, via its own mutex.
			IAssemblyRepository repository = AmbientAssemblyRepositoryProvider.Repository;
			object syncRoot = ((repository != null) ? repository.SyncRoot : null);
			if (syncRoot == null)
				syncRoot = this.mutex;
			lock (syncRoot)
			{
				// A request without a context gets a scope context with a null AST node, so name
				// lookup cannot start from an enclosing declaration.
				ResolverScopeManager.ScopeContext scopeContext = new ResolverScopeManager.ScopeContext((request.Context != null) ? request.Context.ContainingAstNode : null);
				ResolverScopeManager scopeManager = new ResolverScopeManager(resolverData, scopeContext);

				bool resolveSucceeded;
				if (request.Expression != null)
				{
					resolveSucceeded = this.ResolveAstExpression(scopeManager, request.Expression);
					if (resolveSucceeded)
					{
						// For member-access style requests, both plain and null-conditional, the
						// answer is the members reachable from the resolved expression at the
						// context location, not the expression itself.
						if (request.Context != null && (request.Context.Kind == DotNetContextKind.SelfAndSiblings || request.Context.Kind == DotNetContextKind.NullConditionalSelfAndSiblings))
							results = scopeManager.CreateResultSetForScopeMembers(request.Context.Location);
						else
						{
							// For a containing-invocation context, results exist only when the
							// scope manager confirms that the resolved item is a type member
							// invocation; otherwise results stays null and an empty set is
							// returned.
							if (request.Context != null && request.Context.Kind == DotNetContextKind.ContainingInvocation)
								resolveSucceeded = scopeManager.EnsureTypeMemberInvocation();

							if (resolveSucceeded)
								results = scopeManager.CreateResultSet(true);
						}
					}
				}
				else
				{
					// With no expression nothing can fail, but only the plain SelfAndSiblings kind
					// yields anything: the members visible from the context. The null-conditional
					// kind and all other kinds give an empty set here.
					resolveSucceeded = true;
					if (request.Context != null && request.Context.Kind == DotNetContextKind.SelfAndSiblings)
						results = scopeManager.CreateResultSetForContextMembers(request.Context.Location);
				}
			}

			if (results == null)
				results = new ResolverResultSet();
			return results;
		}

		/// <summary>
		/// Returns every candidate ordered by descending score, or null when memberDefs is null or
		/// empty. Scoring is staged so costly work runs only when needed. First, argument count.
		/// Second, argument-to-parameter mapping, only on a tie at the top or when generic
		/// parameters are unconstructed. Third, argument and parameter types, only on a tie after
		/// mapping.
		/// </summary>
		IList<ITypeMemberDefinition> SortMemberOverloads(
		  ResolverScopeManager scopeManager,
		  IEnumerable<ITypeMemberDefinition> memberDefs,
		  IList<Argument> arguments,
		  int minArgumentCount = 0)
		{
			if (memberDefs != null)
			{
				GenericMethodTypeInferenceProcessor typeInferenceProcessor = new GenericMethodTypeInferenceProcessor(scopeManager.ResolverData.Resolver.IsCaseSensitive);
				List<MemberOverloadData> overloadDatas = new List<MemberOverloadData>(memberDefs.Select<ITypeMemberDefinition, MemberOverloadData>((Func<ITypeMemberDefinition, MemberOverloadData>)(m => new MemberOverloadData(m, typeInferenceProcessor))));
				// Tracks the best score so far and how many candidates share it; a count above one
				// means the cheap argument-count score could not pick a single winner.
				int highestMemberFlagScore = int.MinValue;
				int membersDifferingInFlagsCount = 0;
				bool hasUnconstructedGenMethods = false;
				// minArgumentCount can raise the count above the real arguments: with one argument
				// and minArgumentCount 2, candidates are scored for 2 arguments; with null
				// arguments and the default, for 0.
				int requestedArgumentCount = Math.Max(minArgumentCount, (arguments != null) ? arguments.Count : 0);
				foreach (MemberOverloadData overloadData in overloadDatas)
				{
					overloadData.ScoreForArgumentCount(requestedArgumentCount);

					if (overloadData.Score > highestMemberFlagScore)
					{
						highestMemberFlagScore = overloadData.Score;
						membersDifferingInFlagsCount = 1;
					}
					else if (overloadData.Score == highestMemberFlagScore)
					{
						++membersDifferingInFlagsCount;
					}

					hasUnconstructedGenMethods |= overloadData.HasUnconstructedGenericMethodParameters;
				}

				// Unconstructed generic methods need argument mappings for later type inference,
				// so they force the second pass even when the count score already has one winner.
				if ((membersDifferingInFlagsCount > 1) | hasUnconstructedGenMethods)
				{
					// When arguments is null the mapping receives a null list rather than an empty
					// one.
					List<ArgumentData> argumentDatas = (arguments != null) ? new List<ArgumentData>(arguments.Select<Argument, ArgumentData>((Func<Argument, ArgumentData>)(a => new ArgumentData() { Argument = a }))) : null;
					int highestArgMappingScore = int.MinValue;
					int membersWithEqualMatchingScoreCount = 0;
					foreach (MemberOverloadData overloadData in overloadDatas)
					{
						// Only candidates tied at the top are rescored; the others keep their
						// count score but still take part in computing the new maximum and its tie
						// count.
						if (((membersDifferingInFlagsCount > 1) && overloadData.Score == highestMemberFlagScore)
						  || overloadData.HasUnconstructedGenericMethodParameters)
						{
							overloadData.MapArgumentsToParameters(this, argumentDatas);
							if ((membersDifferingInFlagsCount > 1) && overloadData.Score == highestMemberFlagScore)
								overloadData.ScoreForArgumentMatching(argumentDatas);
						}

						if (overloadData.Score > highestArgMappingScore)
						{
							highestArgMappingScore = overloadData.Score;
							membersWithEqualMatchingScoreCount = 1;
						}
						else if (overloadData.Score == highestArgMappingScore)
						{
							++membersWithEqualMatchingScoreCount;
						}
					}

					// Each argument expression's type is resolved once here and shared by every
					// candidate in the type-scoring step.
					if ((membersWithEqualMatchingScoreCount > 1) | hasUnconstructedGenMethods)
					{
						if (argumentDatas != null)
						{
							foreach (ArgumentData argumentData in argumentDatas)
								argumentData.Type = ResolveToTypeDefinition(scopeManager, argumentData.Argument.Expression);
						}
						foreach (MemberOverloadData overloadData in overloadDatas)
						{
							if (((membersWithEqualMatchingScoreCount > 1) && overloadData.Score == highestArgMappingScore)
							  || overloadData.HasUnconstructedGenericMethodParameters)
							{
								// Parameter types must be resolved before inference and type
								// scoring, which compare them with the argument types stored
								// above.
								overloadData.ResolveParameterTypes(scopeManager);
								if (overloadData.HasUnconstructedGenericMethodParameters)
									overloadData.PerformTypeInference(scopeManager, typeInferenceProcessor);
								if ((membersWithEqualMatchingScoreCount > 1) && overloadData.Score == highestArgMappingScore)
									overloadData.ScoreForArgumentTypes(scopeManager);
							}
						}
					}
				}

				if (overloadDatas.Count > 0)
				{
					// Sorts by descending score; List.Sort is not stable, so candidates with equal
					// scores may come out in any order.
					overloadDatas.Sort((Comparison<MemberOverloadData>)((x, y) => y.Score.CompareTo(x.Score)));
					return overloadDatas.Select<MemberOverloadData, ITypeMemberDefinition>((Func<MemberOverloadData, ITypeMemberDefinition>)(od => od.Member)).ToArray<ITypeMemberDefinition>();
				}
			}
			return (IList<ITypeMemberDefinition>)null;
		}

		/// <summary>
		/// If the context is a method's type parameter, resolution moves to that declaring member
		/// so its type parameters are in scope. A reference that already is a definition is
		/// returned as is. Otherwise the name is resolved in a clone of the caller's scope. The
		/// result, including null, is cached per context type and qualified name.
		/// </summary>
		internal ITypeDefinition ResolveToTypeDefinition(
		  ResolverScopeManager callingScopeManager,
		  ITypeDefinition contextTypeDef,
		  ITypeReference typeRef,
		  bool ignoreMembersForSimpleNameContext = false)
		{
			if (contextTypeDef != null && contextTypeDef.IsTypeParameter)
			{
				ITypeParameter typeParameter = contextTypeDef as ITypeParameter;
				if (typeParameter != null && typeParameter.DeclaringMember != null)
					return this.ResolveToTypeDefinition(callingScopeManager, (ITypeMemberDefinition)typeParameter.DeclaringMember, typeRef);
			}

			if (callingScopeManager != null && typeRef != null)
			{
				ITypeDefinition typeDef = typeRef as ITypeDefinition;
				if (typeDef != null)
					return typeDef;

				IQualifiedName qualifName = typeRef.QualifiedName;
				if (qualifName != null)
				{
					// Re the caching in this function: Bear in mind that this function is effectively 
					// used to resolve the base-type from a TypeReference.  The following is not valid regarding that:
					// ITypeDefinition foo = ResolveToTypeDefinition(contextTypeDef);
					// ITypeDefinition bar = ResolveToTypeDefinition(foo);
					// Note that when resolving 'foo', the FindNestedNamespace (etc) functions will have had knowledge of 
					// the potential type context via its ResolverScope (amongst others).  In turn, it will have modified the
					// status of the result scope too.  When 'bar' is resolved, this status and context will not be translated 
					// to the "baser" resolver, so the "Bar" function will have vastly different state to the parent "Foo" function.
					// As such, we only cache caller-to-base type associations for --type definitions-- where we know there shouldn't
					// be any modification of actual result states w.r.t. context type constructs, such as local declaration spaces,
					// partial types & element type switching, etc.

					IDictionary<IQualifiedName, ITypeDefinition> cachedBaseTypesDict = null;
					if (contextTypeDef != null)
					{
						ResolverData resolverData = callingScopeManager.ResolverData;
						ITypeDefinition cacheKey = contextTypeDef;
						// A hit returns even a cached null, so a name that failed for this context
						// type is not retried within the same request.
						if (resolverData.QualifiedNameCache.TryGetValue(cacheKey, out cachedBaseTypesDict) && cachedBaseTypesDict.TryGetValue(qualifName, out typeDef))
							return typeDef;
					}

					// Resolving in a clone keeps the caller's scope state unchanged whatever the
					// outcome.
					ResolverScopeManager scopeManager = callingScopeManager.Clone(contextTypeDef);
					scopeManager.IgnoreMembersForSimpleNameContext = ignoreMembersForSimpleNameContext;
					if (this.ResolveQualifiedName(scopeManager, qualifName))
					{
						IResolverResultSet resultSet = scopeManager.CreateResultSet(true);
						if ((resultSet != null) && (resultSet.Results != null))
						{
							// Only the first result is used; a result whose Type is not a
							// definition leaves typeDef null.
							foreach (IResolverResult result in resultSet.Results)
							{
								typeDef = result.Type as ITypeDefinition;
								break;
							}
						}
					}

					if (contextTypeDef != null)
					{
						if (cachedBaseTypesDict == null)
						{
							cachedBaseTypesDict = new Dictionary<IQualifiedName, ITypeDefinition>();
							callingScopeManager.ResolverData.QualifiedNameCache[contextTypeDef] = cachedBaseTypesDict;
						}
						// Stores failures as well as successes, which makes the early return above
						// apply to both.
						cachedBaseTypesDict[qualifName] = typeDef;
					}

					return typeDef;
				}
			}

			return (ITypeDefinition)null;
		}

		/// <summary>
		/// Resolves typeRef with a member as context, so the member's type parameters are visible;
		/// unlike the type-context overload nothing is cached, and only the first result counts.
		/// </summary>
		internal ITypeDefinition ResolveToTypeDefinition(
		  ResolverScopeManager callingScopeManager,
		  ITypeMemberDefinition contextMemberDef,
		  ITypeReference typeRef)
		{
			if (callingScopeManager != null && typeRef != null)
			{
				ITypeDefinition typeDef = typeRef as ITypeDefinition;
				if (typeDef != null)
					return typeDef;

				IQualifiedName qualifName = typeRef.QualifiedName;
				if (qualifName != null)
				{
					ResolverScopeManager scopeManager = callingScopeManager.Clone((IResolverReflectionContext)contextMemberDef);
					if (this.ResolveQualifiedName(scopeManager, qualifName))
					{
						IResolverResultSet resultSet = scopeManager.CreateResultSet(true);
						if ((resultSet != null) && (resultSet.Results != null))
						{
							foreach (IResolverResult result in resultSet.Results)
								return result.Type as ITypeDefinition;
						}
					}
				}
			}

			return (ITypeDefinition)null;
		}

		/// <summary>
		/// Returns the expression's type paired with the declaring type of the member it names
		/// (null when the result is not a type member), or null. Results are cached per expression
		/// for the request.
		/// </summary>
		Tuple<ITypeDefinition, ITypeDefinition> ResolveToTypeDefinitionWithContext(ResolverScopeManager scopeManager, Ast.Implementation.Expression expression)
		{
			if (expression != null)
			{
				Tuple<ITypeDefinition, ITypeDefinition> cachedTypeArgs;
				if (scopeManager.ResolverData.ResolvedExpressionCache.TryGetValue(expression, out cachedTypeArgs))
					return cachedTypeArgs;

				// Guard against re-entrancy in the uncached case
				scopeManager.ResolverData.ResolvedExpressionCache[expression] = null;

				// The clone is scoped to the expression's parent so the expression resolves in its
				// surrounding context.
				ResolverScopeManager expressionScopeManager = scopeManager.Clone(expression.Parent);
				if (this.ResolveAstExpression(expressionScopeManager, expression))
				{
					IResolverResultSet resultSet = expressionScopeManager.CreateResultSet(true);
					if ((resultSet != null) && (resultSet.Results != null))
					{
						foreach (IResolverResult result in resultSet.Results)
						{
							ITypeDefinition declaringTypeDef = null;
							ITypeDefinition typeDef = result.Type as ITypeDefinition;
							if (result.Kind == ResolverResultKind.TypeMember)
							{
								ITypeMemberResolverResult memberResult = result as ITypeMemberResolverResult;
								if ((memberResult != null) && (memberResult.Member != null))
									declaringTypeDef = memberResult.Member.DeclaringType;
							}
							// When the result's type is only a reference, it is resolved against
							// the containing type of the expression's context.
							if (typeDef == null && result.Type != null)
								typeDef = this.ResolveToTypeDefinition(expressionScopeManager, (expressionScopeManager.Context != null) ? expressionScopeManager.Context.GetResolvedContainingTypeDefinition(expressionScopeManager) : null, result.Type, false);

							// Only the first result is considered; a null type caches null.
							cachedTypeArgs = (typeDef != null) ? new Tuple<ITypeDefinition, ITypeDefinition>(typeDef, declaringTypeDef) : null;
							scopeManager.ResolverData.ResolvedExpressionCache[expression] = cachedTypeArgs;

							return cachedTypeArgs;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Discards the declaring type and returns only the expression's type, or null.
		/// </summary>
		internal ITypeDefinition ResolveToTypeDefinition(ResolverScopeManager scopeManager, Ast.Implementation.Expression expression)
		{
			var args = ResolveToTypeDefinitionWithContext(scopeManager, expression);
			if (args == null)
				return null;
			return args.Item1;
		}

		/// <summary>
		/// Positions scopeManager at the entity a qualified name denotes and reports success. A
		/// global prefix starts at the global namespace; an alias is resolved first through using
		/// or extern alias directives. For global::A.B the scope becomes the global namespace, then
		/// A, then B. Any identifier that fails makes the whole name fail.
		/// </summary>
		internal bool ResolveQualifiedName(ResolverScopeManager scopeManager, IQualifiedName qualifiedName)
		{
			if (qualifiedName != null)
			{
				if (qualifiedName.IsGlobal)
				{
					scopeManager.InitializeGlobalNamespaceScope();
					// A bare global prefix or bare alias with no identifiers stops here as
					// success, with the scope at that root.
					if (!qualifiedName.HasIdentifiers)
						return true;
				}
				else if (this.CanUseQualifiedNameAliases && !string.IsNullOrEmpty(qualifiedName.Alias))
				{
					if (!this.TryResolveNameAsAliasRecursive(scopeManager, qualifiedName.Alias))
						return false;
					if (!qualifiedName.HasIdentifiers)
						return true;
				}

				IList<ISimpleName> qualifNameIds = null;
				// A name that is neither global nor alias-qualified and has no identifiers is
				// treated as System.Object, resolved from the global namespace.
				if (!qualifiedName.HasIdentifiers)
				{
					scopeManager.InitializeGlobalNamespaceScope();
					qualifNameIds = new ISimpleName[] { new SimpleName("System", Array.Empty<QualifiedName>()), new SimpleName("Object", Array.Empty<QualifiedName>()) };
				}
				else
				{
					qualifNameIds = qualifiedName.Identifiers;
				}

				if (qualifNameIds == null)
					return false;

				foreach (ISimpleName qualifNameId in qualifNameIds)
				{
					if (!this.ResolveSimpleName(scopeManager, qualifNameId))
						return false;
				}

				// Pointer levels and array ranks apply only after the element type is fully
				// resolved.
				if (qualifiedName.PointerLevel > 0 || qualifiedName.HasArrayRankSpecifiers)
					scopeManager.SetTypeScopePointerLevelAndArrayRanks(qualifiedName.PointerLevel, qualifiedName.ArrayRankSpecifiers);

				return true;
			}

			return false;
		}

		private bool ResolveSimpleName(ResolverScopeManager scopeManager, ISimpleName simpleName)
		{
			// While the scope is not yet rooted, as for the first identifier of an unqualified
			// name, the enclosing context is searched first; if that fails the scope is rooted at
			// the global namespace. The fallback order then decides shadowing: local and project
			// types before namespaces, and namespaces before types from referenced assemblies.
			if (simpleName != null && !string.IsNullOrEmpty(simpleName.Text))
			{
				if (!scopeManager.IsRooted && this.ResolveSimpleNameFromContext(scopeManager, simpleName))
					return true;
				else if (!scopeManager.IsRooted)
					scopeManager.InitializeGlobalNamespaceScope();

				// Resolve local type declaration spaces in current scope
				if (scopeManager.FindTypeMember(simpleName, true, null))
					return true;
				// Resolve type in the project assembly
				else if (scopeManager.FindType(simpleName, TypeSearchScope.ProjectAssembly))
					return true;
				// Resolve nested _namespace in current scope (preferring imported namespaces over nested types)
				else if (!simpleName.HasTypeArguments && scopeManager.FindNestedNamespace(simpleName.Text))
					return true;
				// Resolve type in referenced assemblies
				else if (scopeManager.FindType(simpleName, TypeSearchScope.ReferencedAssemblies))
					return true;
			}

			return false;
		}

		/// <summary>
		/// A reflection context is preferred whenever it has a containing member, type or namespace
		/// declaration; the AST node is used only when none of these is set.
		/// </summary>
		private bool ResolveSimpleNameFromContext(ResolverScopeManager scopeManager, ISimpleName simpleName)
		{
			if (simpleName != null && simpleName.Text != null)
			{
				if (scopeManager.Context.ContainingTypeMemberDefinition != null
				  || scopeManager.Context.ContainingTypeDefinition != null
				  || scopeManager.Context.ContainingNamespaceDeclaration != null)
				{
					return this.ResolveSimpleNameFromReflectionContext(scopeManager, simpleName);
				}
				else if (scopeManager.Context.ContainingAstNode != null)
				{
					return ResolveSimpleNameFromAstContext(scopeManager, simpleName);
				}
			}

			return false;
		}

		/// <summary>
		/// Unlike simple names, a containing member alone does not select the reflection path here;
		/// only a containing type or namespace declaration does.
		/// </summary>
		private bool TryResolveNameAsAliasRecursive(ResolverScopeManager scopeManager, string alias)
		{
			if (scopeManager.Context.ContainingTypeDefinition != null || scopeManager.Context.ContainingNamespaceDeclaration != null)
				return this.TryResolveNameAsReflectionAliasRecursive(scopeManager, alias);

			return scopeManager.Context.ContainingAstNode != null && this.TryResolveNameAsAstAliasRecursive(scopeManager, alias);
		}

		/// <summary>
		/// Resolves the declaration's full name from its parent's scope and, on success, moves
		/// scopeManager to that namespace; on failure scopeManager is left as it was.
		/// </summary>
		private bool ResolveNamespaceDeclaration(ResolverScopeManager scopeManager, INamespaceDeclaration namespaceDecl)
		{
			if (namespaceDecl != null && namespaceDecl.Name != null)
			{
				QualifiedName namespaceName = new QualifiedName(namespaceDecl.Name);
				ResolverScopeManager namespaceScopeManager = scopeManager.Clone(namespaceDecl.Parent);
				bool resolveSucceeded = this.ResolveQualifiedName(namespaceScopeManager, namespaceName);
				if (resolveSucceeded)
					scopeManager.CopyResultsFrom(namespaceScopeManager);
				return resolveSucceeded;
			}

			return false;
		}

		/// <summary>
		/// Without a namespace declaration in context, the empty loop below climbs to the outermost
		/// declaring type, whose namespace declaration at the source location is used. Aliases are
		/// then tried in each enclosing namespace declaration from innermost outward, and the first
		/// declaration with a matching alias wins.
		/// </summary>
		private bool TryResolveNameAsReflectionAliasRecursive(ResolverScopeManager scopeManager, string alias)
		{
			INamespaceDeclaration namespaceDecl = scopeManager.Context.ContainingNamespaceDeclaration;
			if (namespaceDecl == null)
			{
				ITypeDefinition typeDef;
				for (typeDef = scopeManager.Context.ContainingTypeDefinition; typeDef != null && typeDef.DeclaringType != null; typeDef = typeDef.DeclaringType)
				{
				}
				if (typeDef != null)
					namespaceDecl = typeDef.GetNamespaceDeclaration(scopeManager.Context.GetSourceFileLocation());
			}
			while (namespaceDecl != null)
			{
				if (this.TryResolveNameAsReflectionAlias(scopeManager, namespaceDecl, alias))
					return true;
				namespaceDecl = namespaceDecl.Parent as INamespaceDeclaration;
			}
			return false;
		}

		/// <summary>
		/// Search order is the member's type parameters, then each enclosing type from innermost
		/// outward, then enclosing namespace declarations from innermost outward. Members are
		/// allowed only for the innermost type; outer types' members are reached through the
		/// lookahead in TryResolveNameInReflectionTypeDefinition.
		/// </summary>
		private bool ResolveSimpleNameFromReflectionContext(ResolverScopeManager scopeManager, ISimpleName simpleName)
		{
			ITypeDefinition currentTypeDef = scopeManager.Context.ContainingTypeDefinition;
			ITypeMemberDefinition currentMemberDef = scopeManager.Context.ContainingTypeMemberDefinition;
			if (currentMemberDef != null)
			{
				scopeManager.InitializeTypeMemberScope(currentMemberDef);
				if (this.TryResolveNameInReflectionTypeMemberDefinition(scopeManager, currentMemberDef, simpleName))
					return true;
				currentTypeDef = currentMemberDef.DeclaringType;
			}

			bool allowMembers = !scopeManager.IgnoreMembersForSimpleNameContext;
			ITypeDefinition prevTypeDef;
			for (prevTypeDef = currentTypeDef; prevTypeDef != null; prevTypeDef = prevTypeDef.DeclaringType)
			{
				scopeManager.InitializeTypeScope(prevTypeDef, false);
				// The scope is set to prevTypeDef and the check is made against the same type,
				// starting with the innermost type.
				if (this.TryResolveNameInReflectionTypeDefinition(scopeManager, prevTypeDef, simpleName, allowMembers))
					return true;
				allowMembers = false;
				// After the loop currentTypeDef is the outermost type, whose namespace declaration
				// is looked up next.
				currentTypeDef = prevTypeDef;
			}
			INamespaceDeclaration namespaceDecl;
			if (currentTypeDef != null)
			{
				// The simple name's own location is preferred for choosing among the type's
				// namespace declarations, falling back to the context's location.
				ISourceFileLocation location = ResolverExtensions.GetSourceFileLocation(simpleName as SimpleName);
				if (location == null)
					location = scopeManager.Context.GetSourceFileLocation();
				namespaceDecl = currentTypeDef.GetNamespaceDeclaration(location);
			}
			else
			{
				namespaceDecl = scopeManager.Context.ContainingNamespaceDeclaration;
			}
			while (namespaceDecl != null)
			{
				if (this.TryResolveNameInReflectionNamespaceDeclaration(scopeManager, namespaceDecl, simpleName))
					return true;
				namespaceDecl = namespaceDecl.Parent as INamespaceDeclaration;
			}

			return false;
		}

		/// <summary>
		/// Using-alias directives are checked before extern aliases. The first directive whose
		/// alias matches decides the outcome: if its target fails to resolve, false is returned
		/// without trying further directives.
		/// </summary>
		private bool TryResolveNameAsReflectionAlias(ResolverScopeManager scopeManager, INamespaceDeclaration namespaceDecl, string alias)
		{
			if (namespaceDecl != null)
			{
				if (namespaceDecl.AliasedUsingDirectives != null)
				{
					foreach (IAliasedUsingDirective usingDirective in namespaceDecl.AliasedUsingDirectives)
					{
						if (usingDirective != null && usingDirective.Alias != null && this.AreStringsEqual(usingDirective.Alias, alias))
						{
							ResolverScopeManager exprScopeManager = scopeManager.Clone((IResolverReflectionContext)namespaceDecl);
							// The alias target is resolved with usings ignored, so a using alias
							// is not resolved through the using directives of the same
							// declaration.
							exprScopeManager.CanUnrootedSimpleNameIgnoreUsings = true;
							bool resolveSucceeded = this.ResolveQualifiedName(exprScopeManager, usingDirective.Name);
							if (resolveSucceeded)
								scopeManager.CopyResultsFrom(exprScopeManager);
							return resolveSucceeded;
						}
					}
				}
				if (namespaceDecl.ExternalAliasDirectives != null)
				{
					foreach (IExternalAliasDirective externAlias in namespaceDecl.ExternalAliasDirectives)
					{
						if (externAlias != null && externAlias.Alias != null && this.AreStringsEqual(externAlias.Alias, alias))
						{
							ResolverScopeManager exprScopeManager = scopeManager.Clone((IResolverReflectionContext)namespaceDecl);
							bool resolveSucceeded = exprScopeManager.InitializeGlobalNamespaceScopeForExternalAliasDirective(alias);
							if (resolveSucceeded)
								scopeManager.CopyResultsFrom(exprScopeManager);
							return resolveSucceeded;
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Order: aliases, then nested namespaces, types and standard module members of the
		/// declaration's own namespace, then its using directives. A name found by none of these is
		/// recorded for this declaration, so later lookups of it there return false at once for the
		/// rest of the request.
		/// </summary>
		private bool TryResolveNameInReflectionNamespaceDeclaration(ResolverScopeManager scopeManager, INamespaceDeclaration namespaceDecl, ISimpleName simpleName)
		{
			HashSet<ISimpleName> excludedSimpleNames = null;
			if (scopeManager.ResolverData.NamespaceDeclarationExcludesSimpleNameCache.TryGetValue(namespaceDecl, out excludedSimpleNames)
				&& excludedSimpleNames.Contains(simpleName))
			{
				return false;
			}

			// Names with type arguments cannot be aliases, and alias lookup is skipped while
			// resolving an alias target.
			if (!scopeManager.CanUnrootedSimpleNameIgnoreUsings && !simpleName.HasTypeArguments && TryResolveNameAsReflectionAlias(scopeManager, namespaceDecl, simpleName.Text))
				return true;

			// On success scopeManager is moved to this namespace and stays there even if the
			// lookups below fail.
			if (ResolveNamespaceDeclaration(scopeManager, namespaceDecl))
			{
				// Resolve nested namespace (preferring nested namespaces over types)
				if (!simpleName.HasTypeArguments && scopeManager.FindNestedNamespace(simpleName.Text))
					return true;
				// Resolve type defined in this namespace declaration (sans usings)
				else if (scopeManager.FindType(simpleName, TypeSearchScope.Default))
					return true;
				// Resolve member of standard module imported by this namespace declaration (sans usings)
				if (this.CanResolveStandardModules && scopeManager.FindStandardModuleMember(simpleName))
					return true;
			}

			// import types (or namespaces) for name resolution via using directives associated with this namespace declaration
			if (!scopeManager.CanUnrootedSimpleNameIgnoreUsings && TryResolveNameInReflectionUsingDirective(scopeManager, namespaceDecl, simpleName))
				return true;

			if (excludedSimpleNames == null)
			{
				excludedSimpleNames = new HashSet<ISimpleName>();
				scopeManager.ResolverData.NamespaceDeclarationExcludesSimpleNameCache[namespaceDecl] = excludedSimpleNames;
			}
			excludedSimpleNames.Add(simpleName);
			return false;
		}

		/// <summary>
		/// Member lookup, when allowed, tries this type and then each outer type. Each outer type
		/// is searched in a cloned lookahead scope, so failed attempts leave scopeManager
		/// unchanged. CanResolveTypeParametersBeforeNestedTypes swaps the order of nested-type and
		/// type-parameter lookup.
		/// </summary>
		private bool TryResolveNameInReflectionTypeDefinition(ResolverScopeManager scopeManager, ITypeDefinition typeDef, ISimpleName simpleName, bool allowMembers)
		{
			if (allowMembers)
			{
				// Attempt to resolve type member
				if (scopeManager.FindTypeMember(simpleName, false, null))
					return true;

				for (ITypeDefinition outerTypeDef = typeDef.DeclaringType; outerTypeDef != null; outerTypeDef = outerTypeDef.DeclaringType)
				{
					ResolverScopeManager scopeLookahead = scopeManager.Clone();
					scopeLookahead.InitializeTypeScope(outerTypeDef, false);
					if (scopeLookahead.FindTypeMember(simpleName, false, null))
					{
						scopeManager.CopyResultsFrom(scopeLookahead);
						return true;
					}
				}
			}

			// In deference to some C# behaviours, see details on ResolverBase.CanResolveTypeParametersBeforeNestedTypes member variable.
			if (!this.CanResolveTypeParametersBeforeNestedTypes && scopeManager.FindType(simpleName, TypeSearchScope.Default))
				return true;

			// Resolve type parameters
			if (!simpleName.HasTypeArguments && typeDef.TypeParameters != null)
			{
				foreach (ITypeParameter typeParam in typeDef.TypeParameters)
				{
					// A matching type parameter name ends the search with FindTypeParameter's
					// result, whether or not that call succeeds.
					if (typeParam != null && this.AreStringsEqual(typeParam.Name, ResolverExtensions.GetTypeName(simpleName)))
						return scopeManager.FindTypeParameter(ResolverExtensions.GetTypeName(simpleName));
				}
			}

			if (this.CanResolveTypeParametersBeforeNestedTypes && scopeManager.FindType(simpleName, TypeSearchScope.Default))
				return true;

			// Check for recursive reference to current type
			if (this.AreStringsEqual(typeDef.Name, ResolverExtensions.GetTypeName(simpleName)))
			{
				// Default to recursive type resolution
				ITypeDefinition recType = scopeManager.ConstructTypeDefinition(typeDef, simpleName.TypeArguments);
				// The scope is reset only when construction produced a different definition;
				// otherwise it already points at typeDef.
				if (recType != typeDef)
					scopeManager.InitializeTypeScope(recType, false);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Only the member's own type parameters are checked, and a name with type arguments can
		/// never match one.
		/// </summary>
		private bool TryResolveNameInReflectionTypeMemberDefinition(ResolverScopeManager scopeManager, ITypeMemberDefinition memberDef, ISimpleName simpleName)
		{
			if (!simpleName.HasTypeArguments && memberDef.TypeParameters != null)
			{
				foreach (ITypeParameter typeParam in memberDef.TypeParameters)
				{
					if (typeParam != null && this.AreStringsEqual(typeParam.Name, ResolverExtensions.GetTypeName(simpleName)))
						return scopeManager.FindTypeParameter(ResolverExtensions.GetTypeName(simpleName));
				}
			}

			return false;
		}
	}
}
