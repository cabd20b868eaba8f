using System;
using System.Collections.Generic;
using System.Linq;
using ActiproSoftware.Text.Parsing;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Implementation;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection;
using RI = Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Resolution.Implementation
{
	/// <summary>
	/// Holds the state of one name resolution: the context it runs in (an AST node or a reflection
	/// member, type or namespace declaration) and the current scope, the namespaces, types, members,
	/// variables or parameters that the name resolved so far stands for. Each step of a qualified name
	/// narrows the scope; <see cref="CreateResultSet"/> turns the scope into resolver results.
	/// </summary>
	internal class ResolverScopeManager
	{
		private List<IScopeItem> items = new List<IScopeItem>();

		public ResolverScopeManager(ResolverData resolverData, ScopeContext context)
		{
			this.ResolverData = resolverData ?? throw new ArgumentNullException(nameof(resolverData));
			this.Context = context ?? new ScopeContext((IAstNode)null);
		}

		#region Properties

		/// <summary>Gets or sets whether an unrooted simple name may skip the using directives (while resolving a directive itself).</summary>
		public bool CanUnrootedSimpleNameIgnoreUsings { get; set; }

		/// <summary>Gets or sets whether the resolved expression contains a null-conditional (<c>?.</c>) access.</summary>
		public bool ContainsNullConditionalOperator { get; set; }

		/// <summary>Gets or sets the context the names are resolved in.</summary>
		public ScopeContext Context { get; set; }

		/// <summary>Gets or sets whether a simple name skips the members of the context types.</summary>
		public bool IgnoreMembersForSimpleNameContext { get; set; }

		/// <summary>Gets or sets whether the name is the type of an object creation (<c>New T</c>).</summary>
		public bool IsInObjectCreationExpression { get; set; }

		/// <summary>Gets whether the scope has been set, so further names are looked up inside it rather than from the context.</summary>
		public bool IsRooted { get; private set; }

		/// <summary>Gets the nesting level of the scope manager: 0 for the request's own, one more for each clone.</summary>
		public int Level { get; private set; }

		/// <summary>Gets the data shared by the whole resolution.</summary>
		public ResolverData ResolverData { get; }

		private ResolverBase Resolver => ResolverData.Resolver;

		private bool IsCaseSensitive => Resolver.IsCaseSensitive;

		#endregion

		#region Clone and copy

		/// <summary>Returns a copy with the same context and scope.</summary>
		public ResolverScopeManager Clone()
		{
			ResolverScopeManager clone = CloneCore(Context);
			clone.items.AddRange(items);
			clone.IsRooted = IsRooted;
			clone.ContainsNullConditionalOperator = ContainsNullConditionalOperator;
			return clone;
		}

		/// <summary>Returns an unrooted scope manager whose context is the AST node.</summary>
		public ResolverScopeManager Clone(IAstNode containingAstNode) => CloneCore(new ScopeContext(containingAstNode));

		/// <summary>Returns an unrooted scope manager whose context is the type member or namespace declaration.</summary>
		public ResolverScopeManager Clone(IResolverReflectionContext reflectionContext) => CloneCore(ScopeContext.FromReflection(reflectionContext));

		/// <summary>Returns an unrooted scope manager whose context is the type.</summary>
		public ResolverScopeManager Clone(ITypeDefinition containingTypeDefinition) => CloneCore(new ScopeContext(containingTypeDefinition));

		private ResolverScopeManager CloneCore(ScopeContext context) =>
			new ResolverScopeManager(ResolverData, context) { Level = Level + 1, IsInObjectCreationExpression = IsInObjectCreationExpression };

		/// <summary>Takes over the scope of another scope manager.</summary>
		public void CopyResultsFrom(ResolverScopeManager other)
		{
			if (other == null) throw new ArgumentNullException(nameof(other));
			items = new List<IScopeItem>(other.items);
			IsRooted = other.IsRooted;
			ContainsNullConditionalOperator |= other.ContainsNullConditionalOperator;
		}

		#endregion

		#region Scope initialization

		private void SetItems(IEnumerable<IScopeItem> newItems)
		{
			items = newItems.Where(i => i != null).ToList();
			IsRooted = true;
		}

		/// <summary>Sets the scope to the global namespaces of the project assembly and the globally referenced assemblies.</summary>
		public void InitializeGlobalNamespaceScope() =>
			SetItems(ResolverData.Assemblies.Where(a => a.IsGlobal).Select(a => a.GlobalNamespaceScope));

		/// <summary>Sets the scope to the global namespaces of the assemblies referenced under the extern alias; returns whether there are any.</summary>
		public bool InitializeGlobalNamespaceScopeForExternalAliasDirective(string alias)
		{
			List<IScopeItem> found = ResolverData.Assemblies.Where(a => (a.GlobalNamespaceScope != null) && a.Aliases.Contains(alias)).Select(a => a.GlobalNamespaceScope).ToList();
			if (found.Count == 0) return false;
			SetItems(found);
			return true;
		}

		/// <summary>Sets the scope to a type, as a value of the type (instance) or as the type name.</summary>
		public void InitializeTypeScope(ITypeDefinition typeDef, bool isInstance = true) =>
			SetItems((typeDef == null) ? Enumerable.Empty<IScopeItem>() : new[] { new TypeScopeItem(typeDef, typeDef, isInstance) });

		/// <summary>Sets the scope to the <c>System</c> type with the name; returns whether it was found.</summary>
		public bool InitializeNativeTypeScope(string typeName, bool isInstance)
		{
			ITypeDefinition typeDef = FindGlobalType("System", typeName);
			if (typeDef == null) return false;
			InitializeTypeScope(typeDef, isInstance);
			return true;
		}

		/// <summary>Sets the scope to a parameter.</summary>
		public void InitializeParameterScope(IParameterDefinition parameter) =>
			SetItems(new[] { new ParameterScopeItem(parameter) });

		/// <summary>Sets the scope to a type member.</summary>
		public void InitializeTypeMemberScope(ITypeMemberDefinition member) =>
			SetItems(new[] { new TypeMemberScopeItem(new[] { member }) });

		/// <summary>Replaces the member in scope (or the context member) by the type it returns.</summary>
		public void InitializeReturnTypeScope()
		{
			ITypeMemberDefinition member = (items.FirstOrDefault() as TypeMemberScopeItem)?.BestMember ?? Context.ContainingTypeMemberDefinition;
			ITypeDefinition returnTypeDef = ResolveType(member?.ReturnType, member?.DeclaringType);
			SetItems((returnTypeDef == null) ? Enumerable.Empty<IScopeItem>() : new[] { new TypeScopeItem(returnTypeDef, member.ReturnType, true) });
		}

		/// <summary>
		/// Sets the scope to a local or range variable. When <paramref name="hasType"/> is set, the type
		/// in scope becomes the variable's type; otherwise the variable's type is unknown.
		/// </summary>
		public void InitializeVariableScope(string name, bool hasType, ITypeMemberDefinition declaringMember, SimpleName nameAstNode, bool isRangeVariable, bool isDynamicType)
		{
			IScopeItem current = items.FirstOrDefault();
			ITypeReference type = hasType ? current?.Type : null;
			var variable = new RI.VariableDefinition(type, name, declaringMember, nameAstNode, isRangeVariable, isDynamicType);
			SetItems(new[] { new VariableScopeItem(variable) { TypeDefinition = hasType ? GetTypeDefinition(current) : null } });
		}

		#endregion

		#region Type scope changes

		/// <summary>Marks the types in scope as values (instance) or as type names; <c>null</c> leaves them as they are.</summary>
		public void SetTypeScopeIsInstance(bool? isInstance)
		{
			if (isInstance == null) return;
			foreach (TypeScopeItem item in items.OfType<TypeScopeItem>())
				item.IsInstance = isInstance;
		}

		/// <summary>Marks the types in scope as reached through the base type reference (<c>MyBase</c>).</summary>
		public void SetTypeScopeIsBaseTypeReference()
		{
			foreach (TypeScopeItem item in items.OfType<TypeScopeItem>())
				item.IsBaseTypeReference = true;
		}

		/// <summary>Makes the types in scope pointer or array types; an array's members are those of <c>System.Array</c>.</summary>
		public void SetTypeScopePointerLevelAndArrayRanks(int pointerLevel, IList<int> arrayRankSpecifiers)
		{
			foreach (TypeScopeItem item in items.OfType<TypeScopeItem>())
			{
				item.Type = item.TypeDefinition.ApplyPointerLevelAndArrayRanks(pointerLevel, arrayRankSpecifiers);
				if ((arrayRankSpecifiers != null) && (arrayRankSpecifiers.Count > 0))
					item.TypeDefinition = FindGlobalType("System", "Array") ?? item.TypeDefinition;
			}
		}

		/// <summary>Replaces a <c>Task(Of T)</c> in scope by <c>T</c>, as <c>Await</c> does; returns whether there was a result to unwrap.</summary>
		public bool UnwrapAsyncResult()
		{
			ITypeDefinition typeDef = GetTypeDefinition(items.FirstOrDefault());
			if ((typeDef == null) || (typeDef.Namespace != "System.Threading.Tasks") || ((typeDef.Name != "Task`1") && (typeDef.Name != "ValueTask`1")) || (typeDef.TypeArguments.Count != 1))
				return false;
			ITypeDefinition resultTypeDef = ResolveType(typeDef.TypeArguments[0], typeDef);
			if (resultTypeDef == null) return false;
			InitializeTypeScope(resultTypeDef, true);
			return true;
		}

		/// <summary>Replaces a <c>Nullable(Of T)</c> in scope by <c>T</c>, since a member after <c>?.</c> is looked up on the underlying type.</summary>
		public void DereferenceNullConditionalNullable()
		{
			ITypeDefinition typeDef = GetTypeDefinition(items.FirstOrDefault());
			if ((typeDef != null) && (typeDef.Namespace == "System") && (typeDef.Name == "Nullable`1") && (typeDef.TypeArguments.Count == 1))
			{
				ITypeDefinition underlyingTypeDef = ResolveType(typeDef.TypeArguments[0], typeDef);
				if (underlyingTypeDef != null)
					InitializeTypeScope(underlyingTypeDef, true);
			}
		}

		#endregion

		#region Finding names in the scope

		/// <summary>Narrows the namespaces in scope to their child namespaces with the name; returns whether any was found.</summary>
		public bool FindNestedNamespace(string name)
		{
			List<IScopeItem> found = items.OfType<NamespaceScopeItem>().Select(n => n.Namespace.Children[name, IsCaseSensitive])
				.Where(n => n != null).Select(n => (IScopeItem)new NamespaceScopeItem(n)).ToList();
			if (found.Count == 0) return false;
			SetItems(found);
			return true;
		}

		/// <summary>
		/// Narrows the scope to the types with the name (and number of type arguments) in the namespaces
		/// in scope, or the nested types of the type in scope; type arguments construct the type.
		/// </summary>
		public bool FindType(ISimpleName simpleName, TypeSearchScope searchScope)
		{
			string typeName = simpleName.GetTypeName();
			if (string.IsNullOrEmpty(typeName)) return false;
			IAssemblyName projectAssemblyName = Resolver.ProjectAssembly.GetAssemblyName();
			var found = new List<IScopeItem>();
			foreach (IScopeItem item in items)
			{
				IEnumerable<ITypeDefinition> candidates = (item is NamespaceScopeItem namespaceItem) ? new[] { namespaceItem.Namespace.Types[typeName, IsCaseSensitive] }
					: (item is TypeScopeItem typeItem) ? GetHierarchy(typeItem.TypeDefinition).Select(t => t.NestedTypes[typeName, IsCaseSensitive]) : Enumerable.Empty<ITypeDefinition>();
				foreach (ITypeDefinition typeDef in candidates.Where(t => t != null))
				{
					bool isInProject = object.Equals(typeDef.AssemblyName, projectAssemblyName);
					if ((searchScope == TypeSearchScope.Default) || ((searchScope == TypeSearchScope.ProjectAssembly) == isInProject))
						found.Add(new TypeScopeItem(ConstructTypeDefinition(typeDef, simpleName.TypeArguments), null, false));
				}
				if ((found.Count > 0) && (item is TypeScopeItem)) break;
			}
			if (found.Count == 0) return false;
			SetItems(found.Take(1));
			return true;
		}

		/// <summary>Narrows the namespaces in scope to the members with the name of their standard modules; returns whether any was found.</summary>
		public bool FindStandardModuleMember(ISimpleName simpleName)
		{
			List<ITypeMemberDefinition> members = items.OfType<NamespaceScopeItem>().SelectMany(n => n.Namespace.StandardModules)
				.SelectMany(m => m.Members[simpleName.Text, IsCaseSensitive] ?? Enumerable.Empty<ITypeMemberDefinition>()).ToList();
			if (members.Count == 0) return false;
			SetItems(new[] { new TypeMemberScopeItem(members) });
			return true;
		}

		/// <summary>
		/// Narrows the scope to the members with the name of the type in scope (or of the type of the
		/// member, variable or parameter in scope), searching base types too; a type name reaches only
		/// static members. With <paramref name="includeNestedTypes"/>, a nested type of the name is found too.
		/// </summary>
		public bool FindTypeMember(ISimpleName simpleName, bool includeNestedTypes, Func<ITypeMemberDefinition, bool> filter)
		{
			IScopeItem item = items.FirstOrDefault();
			ITypeDefinition typeDef = GetTypeDefinition(item);
			if ((typeDef == null) || string.IsNullOrEmpty(simpleName?.Text)) return false;
			bool isTypeName = (item.IsInstance == false);

			var members = new List<ITypeMemberDefinition>();
			foreach (ITypeDefinition currentTypeDef in GetHierarchy(typeDef))
			{
				foreach (ITypeMemberDefinition member in currentTypeDef.Members[simpleName.Text, IsCaseSensitive] ?? Enumerable.Empty<ITypeMemberDefinition>())
				{
					if ((member != null) && (member.Kind != TypeMemberDefinitionKind.Constructor) && ((filter == null) || filter(member)) && (!isTypeName || member.IsStatic || member.IsLiteral))
						members.Add(member);
				}
				// A field, property or event hides the members of the same name in base types; methods overload across them.
				if (members.Any(m => (m.Kind != TypeMemberDefinitionKind.Method) && (m.Kind != TypeMemberDefinitionKind.Operator)))
					break;
			}
			if (members.Count > 0)
			{
				SetItems(new[] { new TypeMemberScopeItem(members) });
				return true;
			}
			return includeNestedTypes && FindType(simpleName, TypeSearchScope.Default);
		}

		/// <summary>
		/// Makes the member in scope an invocation: of its methods (or parameterized properties), or of a
		/// delegate value's <c>Invoke</c>, or of a default <c>Item</c> property; the callback orders the
		/// overloads, best first. Returns whether there was anything to invoke.
		/// </summary>
		public bool FindTypeMemberInvocation(Func<IEnumerable<ITypeMemberDefinition>, IList<ITypeMemberDefinition>> sortCallback)
		{
			IList<ITypeMemberDefinition> candidates = GetInvocationCandidates(items.FirstOrDefault());
			if (candidates.Count == 0) return false;
			IList<ITypeMemberDefinition> sorted = sortCallback?.Invoke(candidates);
			SetItems(new[] { new TypeMemberScopeItem(((sorted != null) && (sorted.Count > 0)) ? sorted : candidates) });
			return true;
		}

		/// <summary>Makes sure the scope ends on something invocable (a method, or a type's constructors); returns whether it does.</summary>
		public bool EnsureTypeMemberInvocation()
		{
			IScopeItem item = items.FirstOrDefault();
			if ((item is TypeScopeItem typeItem) && (typeItem.IsInstance == false))
			{
				List<ITypeMemberDefinition> constructors = typeItem.TypeDefinition.Members.Where(m => m.Kind == TypeMemberDefinitionKind.Constructor).ToList();
				if (constructors.Count == 0) return false;
				SetItems(new[] { new TypeMemberScopeItem(constructors) });
				return true;
			}
			return (item is TypeMemberScopeItem memberItem) && memberItem.Members.Any(IsInvocable);
		}

		/// <summary>Narrows the scope to the type parameter with the name of the type or member in scope, or of the context member and types.</summary>
		public bool FindTypeParameter(string name)
		{
			IScopeItem item = items.FirstOrDefault();
			IEnumerable<ITypeParameter> typeParameters = Enumerable.Empty<ITypeParameter>();
			if (item is TypeScopeItem typeItem) typeParameters = typeParameters.Concat(typeItem.TypeDefinition.TypeParameters);
			if (item is TypeMemberScopeItem memberItem) typeParameters = typeParameters.Concat(memberItem.BestMember.TypeParameters ?? Enumerable.Empty<ITypeParameter>());
			if (Context.ContainingTypeMemberDefinition != null) typeParameters = typeParameters.Concat(Context.ContainingTypeMemberDefinition.TypeParameters ?? Enumerable.Empty<ITypeParameter>());
			for (ITypeDefinition typeDef = Context.GetResolvedContainingTypeDefinition(this); typeDef != null; typeDef = typeDef.DeclaringType)
				typeParameters = typeParameters.Concat(typeDef.TypeParameters);

			ITypeParameter typeParameter = typeParameters.FirstOrDefault(p => (p != null) && Resolver.AreStringsEqual(p.Name, name));
			if (typeParameter == null) return false;
			InitializeTypeScope(typeParameter, false);
			return true;
		}

		#endregion

		#region Types

		/// <summary>Returns the type the context is in.</summary>
		public ITypeDefinition GetContextTypeDefinition() => Context.GetResolvedContainingTypeDefinition(this);

		/// <summary>Returns the type constructed with the type arguments, resolved in the context; the type itself when there are none.</summary>
		public ITypeDefinition ConstructTypeDefinition(ITypeDefinition typeDef, IList<IQualifiedName> typeArguments)
		{
			if ((typeDef == null) || (typeArguments == null) || (typeArguments.Count == 0)) return typeDef;
			var arguments = new RI.TypeReferenceCollection();
			foreach (IQualifiedName typeArgument in typeArguments)
			{
				ITypeReference reference = typeArgument.CreateTypeReference();
				arguments.Add((ITypeReference)ResolveType(reference, null) ?? reference);
			}
			arguments.IsReadOnlyCore = true;
			return new RI.ConstructedTypeDefinition(typeDef, arguments, typeDef.DeclaringType, IsCaseSensitive);
		}

		/// <summary>Returns the type both types convert to: the one the other inherits from, or <c>Object</c>; <c>null</c> when one is missing.</summary>
		public ITypeDefinition GetCommonType(ITypeDefinition left, ITypeDefinition right)
		{
			if ((left == null) || (right == null)) return null;
			if (IsSameOrInherits(left, right)) return right;
			if (IsSameOrInherits(right, left)) return left;
			return FindGlobalType("System", "Object");
		}

		/// <summary>Returns how many inheritance steps lead from one type to the other (0 for the same type); <c>null</c> when it does not inherit from it.</summary>
		public int? GetInheritanceDistance(ITypeDefinition fromTypeDef, ITypeDefinition toTypeDef, ITypeDefinition contextTypeDef)
		{
			if ((fromTypeDef == null) || (toTypeDef == null)) return null;
			var visited = new HashSet<string>();
			var level = new List<ITypeDefinition> { fromTypeDef };
			for (int distance = 0; (distance <= 30) && (level.Count > 0); distance++)
			{
				if (level.Any(t => IsSameType(t, toTypeDef))) return distance;
				level = level.Where(t => visited.Add(t.FullName ?? string.Empty))
					.SelectMany(t => t.BaseTypes.Select(b => ResolveType(b, contextTypeDef ?? t)))
					.Where(t => t != null).ToList();
			}
			return null;
		}

		/// <summary>Returns whether the type and the referenced type are the same type, apart from type arguments; <c>Unknown</c> when the reference can't be resolved.</summary>
		public RelationshipValue IsSame(ITypeDefinition typeDef, ITypeReference typeRef)
		{
			ITypeDefinition otherTypeDef = ResolveType(typeRef, typeDef);
			if ((typeDef == null) || (otherTypeDef == null)) return RelationshipValue.Unknown;
			return IsSameType(typeDef, otherTypeDef) ? RelationshipValue.True : RelationshipValue.False;
		}

		/// <summary>Returns whether the first type is the second or inherits from it.</summary>
		public bool IsSameOrInherits(ITypeDefinition typeDef, ITypeDefinition baseTypeDef) => GetInheritanceDistance(typeDef, baseTypeDef, null).HasValue;

		private bool IsSameType(ITypeDefinition left, ITypeDefinition right) =>
			object.ReferenceEquals(left, right) || string.Equals(left.FullName, right.FullName, IsCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);

		#endregion

		#region Results

		/// <summary>
		/// Returns the results for the scope; namespaces of the same name from several assemblies form one
		/// result. A member group gives its best member, or with <paramref name="includeOverloads"/> every overload.
		/// </summary>
		public IResolverResultSet CreateResultSet(bool includeOverloads = false)
		{
			var resultSet = new ResolverResultSet();
			var namespaceResults = new Dictionary<string, NamespaceResolverResult>();
			foreach (IScopeItem item in items)
			{
				if (item is NamespaceScopeItem namespaceItem)
					AddNamespaceResult(resultSet, namespaceResults, namespaceItem.Namespace);
				else if ((item is TypeMemberScopeItem memberItem) && includeOverloads)
					foreach (ITypeMemberDefinition member in memberItem.Members)
						resultSet.Results.Add(new TypeMemberResolverResult(member));
				else
					resultSet.Results.Add(item.CreateResult());
			}
			return resultSet;
		}

		/// <summary>Returns the members of the scope (after a <c>.</c>): child namespaces and types of a namespace, or the reachable members and nested types of a type.</summary>
		public IResolverResultSet CreateResultSetForScopeMembers(IDotNetContextLocation location)
		{
			var resultSet = new ResolverResultSet();
			var namespaceResults = new Dictionary<string, NamespaceResolverResult>();
			foreach (IScopeItem item in items)
			{
				if (item is NamespaceScopeItem namespaceItem)
					AddNamespaceMembers(resultSet, namespaceResults, namespaceItem.Namespace);
				else if (GetTypeDefinition(item) is ITypeDefinition typeDef)
					AddTypeMembers(resultSet, typeDef, item.IsInstance == false);
			}
			return Filter(resultSet, location);
		}

		/// <summary>Returns the names visible from the context: members of the context types and the contents of the global namespaces.</summary>
		public IResolverResultSet CreateResultSetForContextMembers(IDotNetContextLocation location)
		{
			var resultSet = new ResolverResultSet();
			for (ITypeDefinition typeDef = GetContextTypeDefinition(); typeDef != null; typeDef = typeDef.DeclaringType)
				AddTypeMembers(resultSet, typeDef, Context.IsInStaticTypeMember);
			var namespaceResults = new Dictionary<string, NamespaceResolverResult>();
			foreach (ResolverAssemblyData assemblyData in ResolverData.Assemblies.Where(a => a.IsGlobal))
				if (assemblyData.GlobalNamespaceScope is NamespaceScopeItem globalItem)
					AddNamespaceMembers(resultSet, namespaceResults, globalItem.Namespace);
			return Filter(resultSet, location);
		}

		private static void AddNamespaceResult(ResolverResultSet resultSet, IDictionary<string, NamespaceResolverResult> namespaceResults, INamespaceDefinition namespaceDef)
		{
			string key = namespaceDef.FullName ?? string.Empty;
			if (namespaceResults.TryGetValue(key, out NamespaceResolverResult existing))
			{
				if (!existing.Definitions.IsReadOnly) existing.Definitions.Add(namespaceDef);
				return;
			}
			var result = new NamespaceResolverResult(namespaceDef);
			namespaceResults[key] = result;
			resultSet.Results.Add(result);
		}

		private void AddNamespaceMembers(ResolverResultSet resultSet, IDictionary<string, NamespaceResolverResult> namespaceResults, INamespaceDefinition namespaceDef)
		{
			foreach (INamespaceDefinition child in namespaceDef.Children.Where(c => c != null))
				AddNamespaceResult(resultSet, namespaceResults, child);
			foreach (ITypeDefinition typeDef in namespaceDef.Types.Where(t => (t != null) && !t.IsStandardModule))
				resultSet.Results.Add(new TypeResolverResult(typeDef, false, false));
			foreach (ITypeMemberDefinition member in namespaceDef.StandardModules.SelectMany(m => m.Members).Where(m => (m != null) && (m.Kind != TypeMemberDefinitionKind.Constructor)))
				resultSet.Results.Add(new TypeMemberResolverResult(member));
		}

		private void AddTypeMembers(ResolverResultSet resultSet, ITypeDefinition typeDef, bool staticOnly)
		{
			var names = new HashSet<string>(IsCaseSensitive ? StringComparer.Ordinal : StringComparer.OrdinalIgnoreCase);
			foreach (ITypeDefinition currentTypeDef in GetHierarchy(typeDef))
			{
				var hiding = new List<string>();
				foreach (ITypeMemberDefinition member in currentTypeDef.Members.Where(m => (m != null) && (m.Kind != TypeMemberDefinitionKind.Constructor) && (!staticOnly || m.IsStatic || m.IsLiteral)))
				{
					// A derived member hides base members of the same name, except that methods overload.
					if (names.Contains(member.Name) && (member.Kind != TypeMemberDefinitionKind.Method)) continue;
					hiding.Add(member.Name);
					resultSet.Results.Add(new TypeMemberResolverResult(member));
				}
				foreach (ITypeDefinition nestedTypeDef in currentTypeDef.NestedTypes.Where(t => (t != null) && !names.Contains(t.Name)))
					resultSet.Results.Add(new TypeResolverResult(nestedTypeDef, false, false));
				names.UnionWith(hiding);
			}
		}

		private static IResolverResultSet Filter(ResolverResultSet resultSet, IDotNetContextLocation location)
		{
			if (location == null) return resultSet;
			var filtered = new ResolverResultSet();
			foreach (IResolverResult result in resultSet.Results.Where(location.IsAllowed))
				filtered.Results.Add(result);
			return filtered;
		}

		#endregion

		#region Helpers

		/// <summary>Returns the type definition the scope item stands for or holds a value of; <c>null</c> for a namespace or an unresolved type.</summary>
		private ITypeDefinition GetTypeDefinition(IScopeItem item)
		{
			if (item == null) return null;
			if ((item.TypeDefinition == null) && (item.Type != null))
				item.TypeDefinition = ResolveType(item.Type, item.ContextTypeDefinition);
			return item.TypeDefinition;
		}

		private IList<ITypeMemberDefinition> GetInvocationCandidates(IScopeItem item)
		{
			if ((item is TypeMemberScopeItem memberItem) && memberItem.Members.Any(IsInvocable))
				return memberItem.Members.Where(IsInvocable).ToList();
			ITypeDefinition typeDef = GetTypeDefinition(item);
			if (typeDef == null) return new List<ITypeMemberDefinition>();
			string memberName = (typeDef.Kind == TypeDefinitionKind.Delegate) ? "Invoke" : "Item";
			return GetHierarchy(typeDef).SelectMany(t => t.Members[memberName, IsCaseSensitive] ?? Enumerable.Empty<ITypeMemberDefinition>()).Where(IsInvocable).ToList();
		}

		private static bool IsInvocable(ITypeMemberDefinition member) =>
			(member.Kind == TypeMemberDefinitionKind.Method) || (member.Kind == TypeMemberDefinitionKind.Constructor) || (member.Kind == TypeMemberDefinitionKind.Operator)
			|| ((member.Kind == TypeMemberDefinitionKind.Property) && (member.Parameters != null) && (member.Parameters.Count > 0));

		private IEnumerable<ITypeDefinition> GetHierarchy(ITypeDefinition typeDef) =>
			(typeDef == null) ? Enumerable.Empty<ITypeDefinition>() : Resolver.GetTypeDefinitionInheritanceHierarchy(this, GetContextTypeDefinition(), typeDef);

		private ITypeDefinition ResolveType(ITypeReference typeRef, ITypeDefinition contextTypeDef)
		{
			if (typeRef == null) return null;
			return (typeRef as ITypeDefinition) ?? Resolver.ResolveToTypeDefinition(this, contextTypeDef ?? GetContextTypeDefinition(), typeRef, false);
		}

		/// <summary>Returns the type of the namespace with the name from the global namespaces, searching the project assembly first.</summary>
		private ITypeDefinition FindGlobalType(string namespaceName, string typeName)
		{
			foreach (ResolverAssemblyData assemblyData in ResolverData.Assemblies)
			{
				INamespaceDefinition namespaceDef = (assemblyData.GlobalNamespaceScope as NamespaceScopeItem)?.Namespace;
				foreach (string part in namespaceName.Split('.'))
					namespaceDef = namespaceDef?.Children[part, IsCaseSensitive];
				ITypeDefinition typeDef = namespaceDef?.Types[typeName, IsCaseSensitive];
				if (typeDef != null) return typeDef;
			}
			return null;
		}

		#endregion

		#region Scope items

		/// <summary>An item of the scope: what a name resolved so far stands for.</summary>
		public interface IScopeItem
		{
			ResolverResultKind Kind { get; }
			string Name { get; }
			/// <summary>Gets the type of the item: the type itself, or the type of the member's, variable's or parameter's value.</summary>
			ITypeReference Type { get; }
			/// <summary>Gets whether the item is a value (true), a type name (false), or neither (null, for a namespace).</summary>
			bool? IsInstance { get; }
			/// <summary>Gets or sets the resolved <see cref="Type"/>.</summary>
			ITypeDefinition TypeDefinition { get; set; }
			/// <summary>Gets the type in whose context <see cref="Type"/> is resolved.</summary>
			ITypeDefinition ContextTypeDefinition { get; }
			IResolverResult CreateResult();
		}

		/// <summary>A namespace (of one assembly) in scope.</summary>
		public class NamespaceScopeItem : IScopeItem
		{
			public NamespaceScopeItem(INamespaceDefinition namespaceDef) { this.Namespace = namespaceDef ?? throw new ArgumentNullException(nameof(namespaceDef)); }
			public INamespaceDefinition Namespace { get; }
			public ResolverResultKind Kind => ResolverResultKind.Namespace;
			public string Name => Namespace.Name;
			public ITypeReference Type => null;
			public bool? IsInstance => null;
			public ITypeDefinition TypeDefinition { get => null; set { } }
			public ITypeDefinition ContextTypeDefinition => null;
			public IResolverResult CreateResult() => new NamespaceResolverResult(Namespace);
		}

		/// <summary>A type in scope, named or as the type of a value.</summary>
		public class TypeScopeItem : IScopeItem
		{
			public TypeScopeItem(ITypeDefinition typeDef, ITypeReference typeRef, bool isInstance)
			{
				this.TypeDefinition = typeDef ?? throw new ArgumentNullException(nameof(typeDef));
				this.Type = typeRef ?? typeDef;
				this.IsInstance = isInstance;
			}
			public bool IsBaseTypeReference { get; set; }
			public bool? IsInstance { get; set; }
			public ResolverResultKind Kind => ResolverResultKind.Type;
			public string Name => TypeDefinition.Name;
			public ITypeReference Type { get; set; }
			public ITypeDefinition TypeDefinition { get; set; }
			public ITypeDefinition ContextTypeDefinition => TypeDefinition;
			public IResolverResult CreateResult() => new TypeResolverResult(Type, IsInstance == true, IsBaseTypeReference);
		}

		/// <summary>A group of type members of one name (overloads) in scope, best first.</summary>
		public class TypeMemberScopeItem : IScopeItem
		{
			public TypeMemberScopeItem(IEnumerable<ITypeMemberDefinition> members)
			{
				this.Members = members.Where(m => m != null).ToList();
				if (this.Members.Count == 0) throw new ArgumentException("A member scope needs a member.", nameof(members));
			}
			public IList<ITypeMemberDefinition> Members { get; }
			public ITypeMemberDefinition BestMember => Members[0];
			public bool? IsInstance => true;
			public ResolverResultKind Kind => ResolverResultKind.TypeMember;
			public string Name => BestMember.Name;
			public ITypeReference Type => BestMember.ReturnType;
			public ITypeDefinition TypeDefinition { get; set; }
			public ITypeDefinition ContextTypeDefinition => BestMember.DeclaringType;
			public IResolverResult CreateResult() => new TypeMemberResolverResult(BestMember);
		}

		/// <summary>A local or range variable in scope.</summary>
		public class VariableScopeItem : IScopeItem
		{
			public VariableScopeItem(IVariableDefinition variable) { this.Variable = variable ?? throw new ArgumentNullException(nameof(variable)); }
			public IVariableDefinition Variable { get; }
			public bool? IsInstance => true;
			public ResolverResultKind Kind => ResolverResultKind.Variable;
			public string Name => Variable.Name;
			public ITypeReference Type => Variable.Type;
			public ITypeDefinition TypeDefinition { get; set; }
			public ITypeDefinition ContextTypeDefinition => Variable.DeclaringMember?.DeclaringType;
			public IResolverResult CreateResult() => new VariableResolverResult(Variable);
		}

		/// <summary>A parameter in scope.</summary>
		public class ParameterScopeItem : IScopeItem
		{
			public ParameterScopeItem(IParameterDefinition parameter) { this.Parameter = parameter ?? throw new ArgumentNullException(nameof(parameter)); }
			public IParameterDefinition Parameter { get; }
			public bool? IsInstance => true;
			public ResolverResultKind Kind => ResolverResultKind.Parameter;
			public string Name => Parameter.Name;
			public ITypeReference Type => Parameter.Type;
			public ITypeDefinition TypeDefinition { get; set; }
			public ITypeDefinition ContextTypeDefinition => Parameter.DeclaringMember?.DeclaringType;
			public IResolverResult CreateResult() => new ParameterResolverResult(Parameter);
		}

		#endregion

		#region ScopeContext

		/// <summary>Where names are resolved from: an AST node, or a reflection type, member or namespace declaration.</summary>
		public class ScopeContext
		{
			/// <summary>Creates the context of an AST node; its nearest enclosing type declaration is the containing AST type.</summary>
			public ScopeContext(IAstNode containingAstNode)
			{
				this.ContainingAstNode = containingAstNode;
				for (IAstNode node = containingAstNode; node != null; node = node.Parent)
				{
					if ((this.ContainingAstTypeMemberDeclaration == null) && (node is TypeMemberDeclaration memberDecl))
						this.ContainingAstTypeMemberDeclaration = memberDecl;
					if (node is TypeDeclaration typeDecl)
					{
						this.ContainingAstTypeDeclaration = typeDecl;
						break;
					}
				}
			}

			/// <summary>Creates the context of a reflection type.</summary>
			public ScopeContext(ITypeDefinition containingTypeDefinition) : this((IAstNode)null)
			{
				this.ContainingTypeDefinition = containingTypeDefinition;
			}

			internal static ScopeContext FromReflection(IResolverReflectionContext reflectionContext)
			{
				var context = new ScopeContext((IAstNode)null);
				if (reflectionContext is ITypeMemberDefinition member)
				{
					context.ContainingTypeMemberDefinition = member;
					context.ContainingTypeDefinition = member.DeclaringType;
				}
				else
					context.ContainingNamespaceDeclaration = reflectionContext as INamespaceDeclaration;
				return context;
			}

			public IAstNode ContainingAstNode { get; }
			public TypeDeclaration ContainingAstTypeDeclaration { get; }
			private TypeMemberDeclaration ContainingAstTypeMemberDeclaration { get; }
			public INamespaceDeclaration ContainingNamespaceDeclaration { get; private set; }
			public ITypeDefinition ContainingTypeDefinition { get; private set; }
			public ITypeMemberDefinition ContainingTypeMemberDefinition { get; private set; }

			/// <summary>Gets whether the context is inside a <c>Shared</c> member (or a module), where only static members of the type are reachable.</summary>
			public bool IsInStaticTypeMember =>
				(ContainingTypeMemberDefinition != null) ? ContainingTypeMemberDefinition.IsStatic
				: (((ContainingAstTypeMemberDeclaration?.Modifiers ?? Ast.Modifiers.None) & Ast.Modifiers.Static) != 0) || ((ContainingAstTypeDeclaration as ClassDeclaration)?.IsModule ?? false);

			/// <summary>Returns the source location of the context member or type; <c>null</c> for an AST context.</summary>
			public ISourceFileLocation GetSourceFileLocation() =>
				ContainingTypeMemberDefinition?.SourceFileLocation ?? ContainingTypeDefinition?.SourceFileLocations.FirstOrDefault();

			/// <summary>Returns the context type: the reflection type, or the type the containing AST type declaration resolves to (cached per request).</summary>
			public ITypeDefinition GetResolvedContainingTypeDefinition(ResolverScopeManager scopeManager)
			{
				if ((ContainingTypeDefinition != null) || (ContainingAstTypeDeclaration == null) || (scopeManager == null))
					return ContainingTypeDefinition;
				IDictionary<TypeDeclaration, ITypeDefinition> cache = scopeManager.ResolverData.ResolvedTypeDeclarationCache;
				if (cache.TryGetValue(ContainingAstTypeDeclaration, out ITypeDefinition typeDef))
					return typeDef;
				// The entry is made first, so a lookup that comes back here while resolving gets no type instead of recursing.
				cache[ContainingAstTypeDeclaration] = null;
				IQualifiedName name = DotNetNavigableSymbolProviderBase.GetTypeQualifiedName(ContainingAstTypeDeclaration);
				if ((name != null) && name.HasIdentifiers)
				{
					ResolverScopeManager typeScopeManager = scopeManager.CloneCore(new ScopeContext((IAstNode)null));
					if (scopeManager.ResolverData.Resolver.ResolveQualifiedName(typeScopeManager, new RI.QualifiedName(null, true, name.Identifiers.ToArray())))
						typeDef = typeScopeManager.GetTypeDefinition(typeScopeManager.items.FirstOrDefault());
				}
				cache[ContainingAstTypeDeclaration] = typeDef;
				return typeDef;
			}
		}

		#endregion
	}
}
