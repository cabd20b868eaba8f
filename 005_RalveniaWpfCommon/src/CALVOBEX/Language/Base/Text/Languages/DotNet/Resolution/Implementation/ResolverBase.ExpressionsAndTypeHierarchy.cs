/*
 * Resolves the types of several expression forms and builds ordered type inheritance hierarchies
 * for the resolver. Each ResolveAst method takes a ResolverScopeManager, resolves a child
 * expression or a constructed type name into it, and returns true once the manager's type scope
 * has been set, often marking it as an instance with SetTypeScopeIsInstance. The hierarchy helpers
 * walk base types recursively into a per-call dictionary, sort the types by depth and cache the
 * list in the scope manager's ResolverData, where GetEnumerableItemTypeDefinition reuses it.
 * TryGetImplicitPropertyDefinitionData works out a member name and a type-bearing expression from
 * an initializer that has no explicit type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Resolution.Implementation
{
    /// <summary>
    /// Represents a <see cref="IResolver"/> implementation.
    /// </summary>
    internal abstract partial class ResolverBase : IResolver
    {
        /// <summary>
        /// Takes the type of the first arm's result expression when that arm has one, otherwise the
        /// type of the governing child expression. Later arms are never consulted. A first arm with
        /// a null result falls through to the child expression, and false is returned when neither
        /// resolves.
        /// </summary>
        private bool ResolveAstSwitchExpression(ResolverScopeManager scopeManager, SwitchExpression expression)
        {
            SwitchExpressionArm arm = (expression?.Arms)?.FirstOrDefault();
            if (arm?.ResultExpression != null)
            {
                return ResolveAstExpression(scopeManager, arm.ResultExpression);
            }

            if (expression?.ChildExpression != null)
            {
                if (ResolveAstExpression(scopeManager, expression?.ChildExpression))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Only the target type named in the cast is resolved; the operand is ignored. On success
        /// the scope is switched to an instance, because the expression yields a value of that type
        /// rather than the type itself.
        /// </summary>
        private bool ResolveAstTryCastExpression(ResolverScopeManager scopeManager, TryCastExpression expression)
        {
            if (expression != null)
            {
                if (expression.Type != null)
                {
                    if (this.ResolveQualifiedName(scopeManager, expression.Type))
                    {
                        scopeManager.SetTypeScopeIsInstance(true);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Builds a System.ValueTuple name whose type arguments are the resolved initializer types,
        /// then resolves it as an instance scope. Null declarators and declarators without an
        /// initializer add no type argument. For example, (a: 1, b), where 1 resolves to Int32 and
        /// b does not resolve, gives ValueTuple with arguments Int32 named a and Object named b.
        /// </summary>
        private bool ResolveAstTupleLiteralDeclaration(ResolverScopeManager scopeManager, TupleLiteralDeclaration expression)
        {
            if (expression != null)
            {
                // Resolve to value tuple
                List<IQualifiedName> typeArguments = new List<IQualifiedName>();
                if (expression.HasDeclarators)
                {
                    foreach (var declarator in expression.Declarators)
                    {
                        if (declarator != null)
                        {
                            if (declarator.Initializer != null)
                            {
                                // An explicit declarator name wins; otherwise a bare identifier
                                // initializer supplies the element name, so (x, y) gets elements
                                // named x and y. Any other initializer leaves the name null.
                                var name = declarator.Name?.Text;
                                if (name == null)
                                    if (declarator.Initializer is ISimpleName asSimpleName)
                                        name = asSimpleName.Text;
                                // Each element is resolved in a clone, so resolving one
                                // initializer leaves scopeManager unchanged; only the final
                                // ValueTuple resolution writes into it.
                                var resolverScopeManager = scopeManager.Clone(expression);
                                var resolved = ResolveAstExpression(resolverScopeManager, declarator.Initializer);
                                Reflection.Implementation.QualifiedName type = null;
                                if (resolved)
                                {
                                    var resultSet = resolverScopeManager.CreateResultSet(true);
                                    if (resultSet != null && resultSet.Results != null && resultSet.Results.Count > 0)
                                    {
                                        // Only the first result's type is used when several are
                                        // produced.
                                        var firstResult = resultSet.Results[0];
                                        if (firstResult != null)
                                        {
                                            var firstType = firstResult.Type;
                                            if (firstType != null)
                                            {
                                                if (firstType.QualifiedName != null)
                                                {
                                                    type = new Reflection.Implementation.QualifiedName(firstType.QualifiedName);
                                                }
                                            }
                                        }
                                    }
                                }
                                // An element whose type cannot be determined becomes
                                // System.Object, so the tuple still keeps one type argument per
                                // element.
                                if (type == null)
                                    type = new Reflection.Implementation.QualifiedName(null, true, new Reflection.Implementation.SimpleName("System"), new Reflection.Implementation.SimpleName("Object"));
                                // The element name rides on the type argument, which is how tuple
                                // element names reach the constructed ValueTuple name.
                                type.ElementName = name;
                                typeArguments.Add(type);
                            }
                        }
                    }
                }
                var simpleName = new Reflection.Implementation.SimpleName("System");
                var simpleName2 = new Reflection.Implementation.SimpleName("ValueTuple", typeArguments.ToArray());
                var qualifiedName = new Reflection.Implementation.QualifiedName(null, false, simpleName, simpleName2);

                if (this.ResolveQualifiedName(scopeManager, qualifiedName))
                {
                    scopeManager.SetTypeScopeIsInstance(true);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The operand of typeof is never resolved: the result is always an instance of the native
        /// Type.
        /// </summary>
        private bool ResolveAstTypeOfExpression(ResolverScopeManager scopeManager)
        {
            return scopeManager.InitializeNativeTypeScope("Type", true);
        }

        /// <summary>
        /// Arithmetic, negation, complement and increment or decrement operators keep the operand's
        /// type. Address-of wraps the operand's type in a PointerType, and indirection unwraps a
        /// pointer's element type. Index-from-end produces System.Index. Any other operator, or a
        /// null expression, returns false.
        /// </summary>
        private bool ResolveAstUnaryOperatorExpression(ResolverScopeManager scopeManager, UnaryOperatorExpression expression)
        {
            if (expression != null)
            {
                switch (expression.Operator)
                {
                    case OperatorKind.Addition:
                    case OperatorKind.Subtraction:
                    case OperatorKind.Negation:
                    case OperatorKind.OnesComplement:
                    case OperatorKind.PreIncrement:
                    case OperatorKind.PreDecrement:
                    case OperatorKind.PostIncrement:
                    case OperatorKind.PostDecrement:
                        if (expression.ChildExpression != null)
                        {
                            if (this.ResolveAstExpression(scopeManager, expression.ChildExpression))
                                return true;
                        }
                        break;
                    case OperatorKind.AddressOf:
                        if (expression.ChildExpression != null)
                        {
                            var targetType = this.ResolveToTypeDefinition(scopeManager, expression.ChildExpression);
                            if (targetType != null)
                            {
                                // For example, &x where x resolves to Int32 sets the scope to an
                                // Int32 pointer type.
                                targetType = new PointerType(targetType);
                                scopeManager.InitializeTypeScope(targetType, false);
                                return true;
                            }
                        }
                        break;
                    case OperatorKind.PointerIndirection:
                        if (expression.ChildExpression != null)
                        {
                            var targetType = this.ResolveToTypeDefinition(scopeManager, expression.ChildExpression);
                            // A non-pointer operand, or a pointer without an element type, fails
                            // with false, so *x on an ordinary value has no type.
                            if ((targetType != null) && (targetType.IsPointer))
                            {
                                targetType = targetType.ElementType;
                                if (targetType != null)
                                {
                                    scopeManager.InitializeTypeScope(targetType, false);
                                    return true;
                                }
                            }
                        }
                        break;
                    // The operand of ^n is not resolved. When System.Index cannot be found, the
                    // result falls back to a native Int32 instance scope.
                    case OperatorKind.IndexFromEnd:
                        var qualifiedName = new Reflection.Implementation.QualifiedName(null, true, new Reflection.Implementation.SimpleName("System"), new Reflection.Implementation.SimpleName("Index"));
                        if (this.ResolveQualifiedName(scopeManager, qualifiedName))
                        {
                            scopeManager.SetTypeScopeIsInstance(true);
                            return true;
                        }
                        return scopeManager.InitializeNativeTypeScope("Int32", true);
                }
            }
            return false;
        }

        /// <summary>
        /// Leaves the child's type unchanged and returns whatever resolving the child returns.
        /// </summary>
        private bool ResolveAstUncheckedExpression(ResolverScopeManager scopeManager, UncheckedExpression expression)
        {
            if (expression != null)
            {
                var childExpression = expression.ChildExpression;
                if (childExpression != null)
                {
                    return this.ResolveAstExpression(scopeManager, childExpression);
                }
            }
            return false;
        }

        /// <summary>
        /// Resolves a member access that has an implied target by walking up from the context's
        /// containing node to an enclosing With statement and resolving that statement's expression
        /// instead. The ancestor returned by GetNonAstExpressionAncestor for this expression is
        /// skipped. The With expression must also start before this expression, so an expression is
        /// never resolved against a With target that comes after it.
        /// </summary>
        private bool ResolveAstWithTargetExpression(ResolverScopeManager scopeManager, WithTargetExpression expression)
        {
            if (expression != null)
            {
                var index = scopeManager.Context.ContainingAstNode;
                var exceptNode = GetNonAstExpressionAncestor(expression);
                while (index != null)
                {
                    switch (index.Id)
                    {
                        case 10150:
                            var astWithStatement = index as WithStatement;
                            if ((astWithStatement != null) && (astWithStatement != exceptNode))
                            {
                                var expression2 = astWithStatement.Expression;
                                if ((expression2 != null) && (expression2.StartOffset.Value < expression.StartOffset.Value))
                                {
                                    // Context is replaced with one built from the expression's
                                    // parent before the target is resolved. The caller's
                                    // scopeManager keeps this new context afterwards.
                                    scopeManager.Context = new ResolverScopeManager.ScopeContext(expression.Parent);
                                    return this.ResolveAstExpression(scopeManager, expression2);
                                }
                            }
                            break;
                        // Reaching any of these node Ids ends the walk with false, so the search
                        // never climbs above such an ancestor.
                        case 10000:
                        case 10021:
                        case 10027:
                        case 10041:
                        case 10044:
                        case 10063:
                        case 10078:
                        case 10081:
                        case 10084:
                        case 10093:
                        case 10115:
                            return false;
                    }
                    index = index.Parent;
                }
            }
            return false;
        }

		/// <summary>
		/// Both arguments are ref parameters. memberName is filled only when it is null or empty,
		/// so a name the caller already passed in is kept, and initializer is replaced by the
		/// expression whose type gives the member's type. Returns true only when both end up
		/// non-empty and non-null. Unmatched shapes return false with both values unchanged, but an
		/// assignment can set memberName and still return false when its right side is null.
		/// </summary>
		private static bool TryGetImplicitPropertyDefinitionData(bool allowAggregationFunctions, ref string memberName, ref Expression initializer)
		{
			if (initializer != null)
			{
				switch (initializer.Id)
				{
					case 10009:
						// Could be name = XYZ, where XYZ is the member name, and the type comes from the value
						var assignmentExpression = initializer as AssignmentExpression;
						if (assignmentExpression != null)
						{
							var leftExpressionAsSimpleName = assignmentExpression.LeftExpression as Ast.Implementation.SimpleName;
							if (leftExpressionAsSimpleName != null)
							{
								if (string.IsNullOrEmpty(memberName))
									memberName = leftExpressionAsSimpleName.Text;

								// For example, Total = a + b yields the name Total when none was
								// given, and a + b as the type-bearing expression.
								initializer = assignmentExpression.RightExpression;
								return !string.IsNullOrEmpty(memberName) && initializer != null;
							}
						}
						break;
					case 10065:
						// Aggregate names are matched case-insensitively through ToUpperInvariant,
						// but the member name keeps the source spelling, so count(x) gives the
						// name count with a System.Int32 type.
						if (allowAggregationFunctions)
						{
							// Could be an aggregate function (ALL, ANY, COUNT, LONGCOUNT, MAX, MIN, SUM, AVERAGE) with no name in front, in which case we use that as the name
							var invocationExpression = initializer as InvocationExpression;
							if (invocationExpression != null)
							{
								var targetExpressionAsSimpleName = invocationExpression.TargetExpression as Ast.Implementation.SimpleName;
								if (targetExpressionAsSimpleName != null)
								{
									switch ((targetExpressionAsSimpleName.Text ?? string.Empty).ToUpperInvariant())
									{
										case "ALL":
										case "ANY":
											if (string.IsNullOrEmpty(memberName))
												memberName = targetExpressionAsSimpleName.Text;

											// The call is replaced by a synthesized type-name
											// expression, so the member's type comes from
											// System.Boolean rather than from resolving the call.
											initializer = Expression.FromQualifiedName(new Ast.Implementation.QualifiedName("System.Boolean"));

											return !string.IsNullOrEmpty(memberName) && initializer != null;
										case "COUNT":
											if (string.IsNullOrEmpty(memberName))
												memberName = targetExpressionAsSimpleName.Text;

											initializer = Expression.FromQualifiedName(new Ast.Implementation.QualifiedName("System.Int32"));

											return !string.IsNullOrEmpty(memberName) && initializer != null;
										case "LONGCOUNT":
											if (string.IsNullOrEmpty(memberName))
												memberName = targetExpressionAsSimpleName.Text;

											initializer = Expression.FromQualifiedName(new Ast.Implementation.QualifiedName("System.Int64"));

											return !string.IsNullOrEmpty(memberName) && initializer != null;
										case "MAX":
										case "MIN":
										case "SUM":
										case "AVERAGE":
											if (string.IsNullOrEmpty(memberName))
												memberName = targetExpressionAsSimpleName.Text;

											// The type is taken from the first argument's
											// expression. With no arguments, the initializer
											// remains the invocation itself, and the method can
											// still return true.
											if (invocationExpression.Arguments != null)
											{
												var firstArgument = invocationExpression.Arguments.FirstOrDefault();
												if (firstArgument != null)
													initializer = firstArgument.Expression;
											}

											return !string.IsNullOrEmpty(memberName) && initializer != null;
									}
								}
							}
						}
						break;
					// The whole access is kept as the initializer, so customer.Name gives the name
					// Name and the type of customer.Name.
					case 10077:
						// Could be object.Property, where Property is the name and the type we infer from whatever it's off of
						var memberAccess = initializer as MemberAccess;
						if (memberAccess != null)
						{
							var nameSimpleName = memberAccess.Name;
							if (nameSimpleName != null)
							{
								if (string.IsNullOrEmpty(memberName))
									memberName = nameSimpleName.Text;

								initializer = memberAccess;
								return !string.IsNullOrEmpty(memberName) && initializer != null;
							}
						}
						break;
					case 10107:
						// Could be just a lone identifier for the member name, and the type comes from the value
						var initializerAsSimpleName = initializer as Ast.Implementation.SimpleName;
						if (initializerAsSimpleName != null)
						{
							if (string.IsNullOrEmpty(memberName))
								memberName = initializerAsSimpleName.Text;
							
							initializer = initializerAsSimpleName;

							return !string.IsNullOrEmpty(memberName) && initializer != null;
						}
						break;
				}
			}
			return false;
		}

		private object mutex = new object();

		/// <summary>
		/// Initializes a new instance of the <see cref="ResolverBase"/> class.
		/// </summary>
		/// <param name="projectAssembly">The <see cref="IProjectAssembly"/> to use for assembly-like details.</param>
		/// <exception cref="ArgumentNullException"><paramref name="projectAssembly"/> is <c>null</c>.</exception>
		protected ResolverBase(IProjectAssembly projectAssembly)
		{
			if (projectAssembly == null)
				throw new ArgumentNullException(nameof(projectAssembly));

			this.ProjectAssembly = projectAssembly;
		}
		
		/// <summary>
		/// Records typeDef in typeInheritanceData with level equal to its depth from the starting
		/// type, then recurses into its resolved base types. A type reached by several paths keeps
		/// its greatest depth and is still recursed again, so its bases are pushed deeper too. For
		/// example, with C : B, IX and B : A, IX, IX is seen at level 1 and at level 2 and keeps 2.
		/// Depth beyond 30 stops the walk, which also bounds cycles longer than a direct
		/// self-reference.
		/// </summary>
		private void AddTypeInheritanceDataRecursive(ResolverScopeManager scopeManager, Dictionary<ITypeDefinition, TypeInheritanceData> typeInheritanceData, ITypeDefinition contextTypeDef, ITypeDefinition typeDef, int level)
		{
			if (level > 30)
				return;

			TypeInheritanceData data;
			if (typeInheritanceData.TryGetValue(typeDef, out data))
			{
				data.InheritanceLevel = Math.Max(data.InheritanceLevel, level);
			}
			else
			{
				data = new TypeInheritanceData
				{
					TypeDefinition = typeDef,
					InheritanceLevel = level,
				};

				typeInheritanceData[typeDef] = data;

				// Hack because Microsoft did not actually specify that System.Object is a type
				if ((typeDef.Name == "Object") && (typeDef.Namespace == "System"))
				{
					// Pinning System.Object at 100000 sorts it after every real level, and it is
					// never recursed into. Math.Max keeps this value if Object is reached again by
					// another path.
					data.InheritanceLevel = 100000;
					return;
				}
			}

			ITypeReferenceCollection baseTypes = typeDef.BaseTypes;
			if (baseTypes != null)
			{
				foreach (ITypeReference baseTypeRef in baseTypes)
				{
					if (baseTypeRef != null)
					{
						ITypeDefinition partialContextTypeDef = null;
						// When the walk is at the merged type it started from, the partial
						// declaration that lists this base reference is found under the type's
						// SyncRoot lock. The base is then resolved in that part's context instead
						// of the merged one.
						var typeDefAsMergedTypeDefinition = contextTypeDef as MergedTypeDefinition;
						if ((typeDefAsMergedTypeDefinition != null) && (typeDefAsMergedTypeDefinition == typeDef))
						{
							lock (typeDefAsMergedTypeDefinition.SyncRoot)
							{
								foreach (var partialTypeDef in typeDefAsMergedTypeDefinition.PartialTypes)
								{
									if (partialTypeDef != null)
									{
										if (partialTypeDef.BaseTypes.Contains(baseTypeRef))
										{
											partialContextTypeDef = partialTypeDef;
											break;
										}
									}
								}
							}
						}

						var baseTypeDef = this.ResolveToTypeDefinition(scopeManager, partialContextTypeDef ?? contextTypeDef, baseTypeRef, false);
						// A base that resolves back to the same type is skipped, so a direct
						// self-reference does not recurse.
						if ((baseTypeDef != null) && (baseTypeDef != typeDef))
						{
							this.AddTypeInheritanceDataRecursive(scopeManager, typeInheritanceData, contextTypeDef, baseTypeDef, level + 1);
						}
					}
				}
			}
		}

        internal bool AreStringsEqual(string left, string right)
        {
            // Ordinal comparison, ignoring case only when the resolver is not case-sensitive. For
            // example, "Foo" and "foo" are equal only in that case.
            return string.Compare(left, right, IsCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0;
        }

		/// <summary>
		/// Walks the hierarchy from the most specific type outward and uses the first IEnumerable
		/// found. A generic IEnumerable`1 gives its single type argument when that argument is an
		/// ITypeDefinition, and otherwise gives Object. A non-generic IEnumerable gives Object, and
		/// null is returned when neither appears. Because IEnumerable is a base of IEnumerable`1,
		/// the generic form sits earlier in the hierarchy, so a list of strings yields String.
		/// </summary>
		private ITypeDefinition GetEnumerableItemTypeDefinition(ResolverScopeManager scopeManager, ITypeDefinition enumerableTypeDef)
		{
			if (enumerableTypeDef != null)
			{
				var hierarchy = this.GetTypeDefinitionInheritanceHierarchy(scopeManager, scopeManager.Context.GetResolvedContainingTypeDefinition(scopeManager), enumerableTypeDef);
				if (hierarchy != null)
				{
					// Find a generic or non-generic IEnumerable in the class hierarchy and figure the item type
					foreach (ITypeDefinition typeDef in hierarchy)
					{
						if (typeDef != null)
						{
							// Generic
							if ((typeDef.IsGenericType) && (typeDef.Name == "IEnumerable`1") && (typeDef.Namespace == "System.Collections.Generic"))
							{
								var typeArguments = typeDef.TypeArguments;
								if ((typeArguments != null) && (typeArguments.Count == 1))
								{
									var construcedTypeDef = typeArguments[0] as ITypeDefinition;
									if (construcedTypeDef != null)
									{
										return construcedTypeDef;
									}
								}
								return this.ResolveToTypeDefinition(scopeManager, null, TypeReference.SystemObject, false);
							}

							// Non-generic
							if ((!typeDef.IsGenericType) && (typeDef.Name == "IEnumerable") && (typeDef.Namespace == "System.Collections"))
							{
								return this.ResolveToTypeDefinition(scopeManager, null, TypeReference.SystemObject, false);
							}
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Gets an inheritance hierarchy for a <see cref="ITypeDefinition"/> with the item at the end being furthest in the hierarchy and therefore the least specific type.
		/// </summary>
		/// <param name="typeDef">The <see cref="ITypeDefinition"/> for which to get the inheritance hierarchy.</param>
		/// <returns>An inheritance hierarchy for a <see cref="ITypeDefinition"/>.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="typeDef"/> is <c>null</c>.</exception>
		internal IEnumerable<ITypeDefinition> GetTypeDefinitionInheritanceHierarchy(ResolverScopeManager scopeManager, ITypeDefinition contextTypeDef, ITypeDefinition typeDef)
		{
			if (typeDef == null)
				throw new ArgumentNullException(nameof(typeDef));

			var typeInheritanceCache = scopeManager.ResolverData.TypeInheritanceCache;
			List<ITypeDefinition> resultingList;
			if (typeInheritanceCache.TryGetValue(typeDef, out resultingList))
				return resultingList;

			resultingList = new List<ITypeDefinition>();
			// The empty list is cached before the walk, so a nested request for the same type
			// during the walk gets this list, still unfilled, instead of starting another walk.
			typeInheritanceCache[typeDef] = resultingList;

			var typeInheritanceData = new Dictionary<ITypeDefinition, TypeInheritanceData>();
			this.AddTypeInheritanceDataRecursive(scopeManager, typeInheritanceData, contextTypeDef, typeDef, 0);

			// Sorting by level puts the start type first and System.Object last. For example, C at
			// 0, then B and IX, then A at 2, then Object at 100000.
			resultingList.AddRange(typeInheritanceData.Values.OrderBy(d => d.InheritanceLevel).Select(d => d.TypeDefinition));

			// Interfaces list no Object base, so one is appended unless the last entry is already
			// named Object; only the name is checked for that.
			if (typeDef.Kind == TypeDefinitionKind.Interface)
			{
				if ((resultingList.Count == 0) || (resultingList.Last().Name != "Object"))
				{
					var objectTypeDef = this.ResolveToTypeDefinition(scopeManager, contextTypeDef, TypeReference.SystemObject, false);
					if (objectTypeDef != null)
						resultingList.Add(objectTypeDef);
				}
			}

			return resultingList;
		}

		/// <summary>
		/// Builds a constructed IEnumerable`1 whose single type argument is typeDef. Returns null
		/// when IEnumerable`1 cannot be resolved, and the typeDef argument is not returned in that
		/// case.
		/// </summary>
		private ITypeDefinition MakeEnumerable(ResolverScopeManager scopeManager, ITypeDefinition typeDef)
		{
			var enumerableTypeRef = TypeReference.SystemCollectionsGenericIEnumerable;
			var enumerableTypeDef = this.ResolveToTypeDefinition(scopeManager, null, enumerableTypeRef, false);
			if (enumerableTypeDef != null)
			{
				var typeArgs = new TypeReferenceCollection
				{
					typeDef
				};
				typeDef = new ConstructedTypeDefinition(enumerableTypeDef, typeArgs, null, this.IsCaseSensitive);
				return typeDef;
			}
			return null;
		}
	}
}
