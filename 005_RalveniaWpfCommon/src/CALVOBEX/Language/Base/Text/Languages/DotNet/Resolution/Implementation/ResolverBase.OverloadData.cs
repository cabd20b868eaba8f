using System;
using System.Collections.Generic;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation;
using System.Text;
using System.Linq;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Resolution.Implementation
{
	/// <summary>
	/// An <see cref="IResolver"/> that includes common implementation.
	/// </summary>
	internal abstract partial class ResolverBase : IResolver
	{
		/// <summary>
		/// Attempts to resolve a name in a namespace declaration contained in the reflection model using the <see cref="IUsingDirective"/> instances within its scope.
		/// </summary>
		/// <param name="scopeManager">- The <see cref="ResolverScopeManager"/> to work against.</param>
		/// <param name="namespaceDecl">The source namespace declaration.</param>
		/// <param name="simpleName">The simple name contained in the namespace declaration to resolve.</param>
		/// <returns><c>true</c> if the name was resolved and the <paramref name="scopeManager"/> was populated; otherwise, <c>false</c>.</returns>
		private bool TryResolveNameInReflectionUsingDirective(ResolverScopeManager scopeManager, INamespaceDeclaration namespaceDecl, ISimpleName simpleName)
		{
			// A missing declaration or directive list means nothing can be imported, so the method
			// falls through to false without touching scopeManager.
			if ((namespaceDecl != null) &&
				(namespaceDecl.UsingDirectives != null))
				foreach (IUsingDirective usingDirective in namespaceDecl.UsingDirectives)
					if (usingDirective != null)
					{
						// Resolve the qualified name within the using directive
						ResolverScopeManager subScopeManager = scopeManager.Clone(namespaceDecl.Parent);
						// Each directive is resolved in a clone scoped to the declaration's
						// parent, so a failed lookup leaves the caller's scope manager unchanged.
						if (ResolveQualifiedName(subScopeManager, usingDirective.Name))
						{
							// Only directives whose first result is a namespace are searched; a
							// directive naming a type or nothing is skipped.
							IResolverResultSet subResultSet = subScopeManager.CreateResultSet(true);
							if ((subResultSet != null) &&
								(subResultSet.Results.Count > 0) &&
								(subResultSet.Results[0] is INamespaceResolverResult))
							{
								// Find the type/namespace in the namespace to which the name is pointing
								ResolverScopeManager subScopeManager2 = scopeManager.Clone();
								// The second clone starts from the caller's state and then takes
								// the imported namespace as its current results, so the searches
								// below look inside that namespace.
								subScopeManager2.CopyResultsFrom(subScopeManager);
								// Lookups run in a fixed order: type, then child namespace, then
								// standard module member. The first hit wins, so a type hides a
								// namespace or module member of the same name.
								if (subScopeManager2.FindType(simpleName, TypeSearchScope.Default))
								{
									// Type found
									scopeManager.CopyResultsFrom(subScopeManager2);
									// Returns on the first directive that yields a match, so
									// directive order decides between names imported from more
									// than one namespace.
									return true;
								}
								else if ((CanResolveImportedChildNamespaces) &&
									(!simpleName.HasTypeArguments) &&
									(subScopeManager2.FindNestedNamespace(simpleName.Text)))
								{
									// Namespace found
									scopeManager.CopyResultsFrom(subScopeManager2);
									return true;
								}
								else if ((CanResolveStandardModules) &&
									(subScopeManager2.FindStandardModuleMember(simpleName)))
								{
									// Standard module member found
									scopeManager.CopyResultsFrom(subScopeManager2);
									return true;
								}
							}
						}
					}

			// Reached when no directive produced a match; scopeManager has not been changed.
			return false;
		}
		#region TypeInheritanceData

		/// <summary>
		/// Defines data about a type being used in inheritance calculations.
		/// </summary>
		private class TypeInheritanceData
		{
			#region Properties

			/// <summary>
			/// Gets or sets the inheritance level from the original <see cref="ITypeDefinition"/> whose inheritance is being examined.
			/// </summary>
			/// <value>The inheritance level.</value>
			public int InheritanceLevel { get; set; }

			/// <summary>
			/// Gets or sets the <see cref="ITypeDefinition"/>.
			/// </summary>
			/// <value>The <see cref="ITypeDefinition"/>.</value>
			public ITypeDefinition TypeDefinition { get; set; }

			#endregion
		}

		#endregion

		#region ArgumentData

		/// <summary>
		/// Data about an argument.
		/// </summary>
		private class ArgumentData
		{
			#region Properties

			/// <summary>
			/// Gets or sets the <see cref="Argument"/>.
			/// </summary>
			/// <value>The <see cref="Argument"/>.</value>
			public Argument Argument { get; set; }

			/// <summary>
			/// Gets or sets the resolved <see cref="ITypeDefinition"/> of the <see cref="Argument"/>.
			/// </summary>
			/// <value>The <see cref="ITypeDefinition"/>.</value>
			public ITypeDefinition Type { get; set; }

			#endregion
		}

		#endregion

		#region MemberOverloadData

		/// <summary>
		/// Data about a member to be used when processing overloads.
		/// </summary>
		private class MemberOverloadData
		{
			#region Construction

			/// <summary>
			/// Initializes a new instance of the <see cref="MemberOverloadData" /> class.
			/// </summary>
			/// <param name="member">The <see cref="ITypeMemberDefinition"/> being considered.</param>
			/// <param name="typeInferenceProcessor">The type inference processor to use.</param>
			public MemberOverloadData(ITypeMemberDefinition member, GenericMethodTypeInferenceProcessor typeInferenceProcessor)
			{
				// Both arguments are dereferenced right away, so null is rejected here rather than
				// failing later inside scoring.
				if (member == null)
					throw new ArgumentNullException("member");
				if (typeInferenceProcessor == null)
					throw new ArgumentNullException("typeInferenceProcessor");
				Member = member;
				// Captured before any inference runs; PerformTypeInference later fills the values
				// of this dictionary and may replace Member.
				UnconstructedGenericMethodParameters = typeInferenceProcessor.GetUnconstructedGenericMethodParameters(member);

				// Scan the parameters of the method
				IParameterDefinitionCollection parameters = member.Parameters;
				// Counts the arguments this member accepts. For (int a, int b = 0, params object[]
				// c) the minimum is 1 and the maximum is int.MaxValue.
				if (parameters != null)
					foreach (IParameterDefinition parameter in parameters)
						if (parameter != null)
						{
							// Optional and params parameters may be left out, so neither raises
							// the minimum.
							if ((!parameter.IsOptional) &&
								(!parameter.IsParameterArray))
								minParameterCount++;

							if (parameter.IsParameterArray)
							{
								// After a params parameter the maximum stays at int.MaxValue; the
								// else-if below stops it from being incremented and overflowing.
								maxParameterCount = int.MaxValue;
								hasParameterArray = true;
							}
							else if (maxParameterCount != int.MaxValue)
								maxParameterCount++;
						}
						else
						{
							// A null parameter entry still takes up a position, so it is counted
							// as required.
							minParameterCount++;
							maxParameterCount++;
						}
			}

			#endregion

			#region Fields

			/// <summary>
			/// The argument data objects mapped to parameters within the method.
			/// </summary>
			private ArgumentData[] argumentDataMappings;

			/// <summary>
			/// Whether the method has a parameter array.
			/// </summary>
			private bool hasParameterArray;

			/// <summary>
			/// The maximum number of parameters the method has.
			/// </summary>
			private int maxParameterCount;

			/// <summary>
			/// The minimum number of parameters the method has.
			/// </summary>
			private int minParameterCount;

			/// <summary>
			/// The additional argument data objects mapped to the last parameter, when there is a parameter array.
			/// </summary>
			private ArgumentData[] parameterArrayArgumentDataMappings;

			/// <summary>
			/// The <see cref="ITypeDefinition"/> instances associated with each parameter.
			/// </summary>
			private ITypeDefinition[] parameterTypes;

			#endregion

			#region Properties

			/// <summary>
			/// Gets whether there are unconstructed generic method parameters.
			/// </summary>
			/// <value><c>true</c> if there are unconstructed generic method parameters; otherwise, <c>false</c>.</value>
			public bool HasUnconstructedGenericMethodParameters
			{
				get
				{
					return (UnconstructedGenericMethodParameters != null) && (UnconstructedGenericMethodParameters.Count > 0);
				}
			}

			/// <summary>
			/// Gets the <see cref="ITypeMemberDefinition"/> that is being considered.
			/// </summary>
			/// <value>The <see cref="ITypeMemberDefinition"/>.</value>
			public ITypeMemberDefinition Member
			{
				get;
				private set;
			}

			/// <summary>
			/// Gets or sets the score.
			/// </summary>
			/// <value>The score.</value>
			public int Score
			{
				get;
				set;
			}

			/// <summary>
			/// Gets or sets the unconstructed generic method parameters mapped to their name.
			/// </summary>
			/// <value>The unconstructed generic method parameters or <c>null</c> if there are none.</value>
			public IDictionary<string, ITypeReference> UnconstructedGenericMethodParameters
			{
				get;
				private set;
			}

			#endregion

			#region Methods

			/// <summary>
			/// Maps the specified <paramref name="argumentDataList"/> to the <see cref="Member"/>'s parameters.
			/// </summary>
			/// <param name="resolver">The <see cref="IResolver"/> to work against.</param>
			/// <param name="argumentDataList">The list of <see cref="ArgumentData"/> objects to map.</param>
			public void MapArgumentsToParameters(ResolverBase resolver, IList<ArgumentData> argumentDataList)
			{
				// Runs only once per instance; later calls keep the first mapping, even if a
				// different argument list is passed.
				if (argumentDataMappings != null)
					return;

				// Initialize data structures
				IParameterDefinitionCollection parameters = Member.Parameters;
				// Holds one slot per declared parameter; a slot left null means no argument was
				// supplied for it.
				argumentDataMappings = new ArgumentData[parameters == null ? 0 : parameters.Count];

				// Handle an extension method
				int offset = (Member.ExtensionType == null ? 0 : 1);
				// For an extension method, slot 0 is the receiver and gets the extension type, and
				// the explicit arguments start at slot 1.
				if ((offset > 0) &&
					(argumentDataMappings.Length > 0))
					argumentDataMappings[0] = new ArgumentData { Type = Member.ExtensionType };

				// Default argument data to parameters in order
				if ((argumentDataList != null) &&
					(parameters != null))
					for (int i = 0, j = offset;
						(i < argumentDataList.Count) &&
						(i < parameters.Count) &&
						(j < argumentDataMappings.Length);
						i++, j++)
					{
						// Check for name mapping
						ArgumentData argumentData = argumentDataList[i];
						if (argumentData.Argument != null)
						{
							// A named argument goes to the slot of the matching parameter name,
							// searched from index 0, which ignores the extension offset. A name
							// that matches nothing leaves the argument unmapped, and
							// ScoreForArgumentMatching penalizes that.
							if (!string.IsNullOrEmpty(argumentData.Argument.Name))
							{
								// Find the parameter to which this name is mapping
								for (int k = 0; k < argumentDataMappings.Length; k++)
									if (resolver.AreStringsEqual(parameters[k].Name, argumentData.Argument.Name))
									{
										argumentDataMappings[k] = argumentData;
										break;
									}
							}
							else
							{
								// A positional argument takes the slot at its position after the
								// offset.
								argumentDataMappings[j] = argumentData;

								// Check for parameter array mapping
								if ((hasParameterArray) &&
									(offset + i == argumentDataMappings.Length - 1) &&
									(offset + argumentDataList.Count > argumentDataMappings.Length))
								{
									// When the positional argument lands on the params slot and
									// more arguments follow, it and all later arguments are
									// copied. Example: Foo(int, params int[]) called with 4
									// arguments gives a copy of 3, starting at i = 1.
									parameterArrayArgumentDataMappings = new ArgumentData[argumentDataList.Count - i];
									for (int k = 0; k < parameterArrayArgumentDataMappings.Length; k++)
										parameterArrayArgumentDataMappings[k] = argumentDataList[i + k];
								}
							}
						}
					}
			}

			/// <summary>
			/// Performs type inference on the <see cref="Member"/> utilizing the provided arguments.
			/// </summary>
			/// <param name="scopeManager">The <see cref="ResolverScopeManager"/> to work against.</param>
			/// <param name="typeInferenceProcessor">The type inference processor to use.</param>
			public void PerformTypeInference(ResolverScopeManager scopeManager, GenericMethodTypeInferenceProcessor typeInferenceProcessor)
			{
				// Non-generic members and members whose type parameters are already bound need no
				// inference and keep their original Member.
				if (!HasUnconstructedGenericMethodParameters)
					return;

				// Perform type inference
				typeInferenceProcessor.PerformTypeInference(
					scopeManager,
					UnconstructedGenericMethodParameters,
					parameterTypes,
					argumentDataMappings.Where(m => (m != null)).Select(m => m.Type));

				// If inference bound none of the type parameters, Member is left unconstructed.
				bool found = false;
				foreach (KeyValuePair<string, ITypeReference> item in UnconstructedGenericMethodParameters)
					if (item.Value != null)
					{
						found = true;
						break;
					}

				if (!found)
					return;

				// Construct the method
				TypeReferenceCollection typeArguments = new TypeReferenceCollection();
				foreach (ITypeParameter typeParameter in Member.TypeParameters)
					if (typeParameter != null)
					{
						// Keys are upper-cased when matching is case-insensitive, so lookups here
						// must apply the same normalization.
						string typeParameterName = (typeInferenceProcessor.IsCaseSensitive ? typeParameter.Name : typeParameter.Name.ToUpperInvariant());
						ITypeReference constructedType;
						// Type parameters that inference did not bind stay as themselves, so the
						// constructed member may still be partly open.
						if (UnconstructedGenericMethodParameters.TryGetValue(typeParameterName, out constructedType))
							typeArguments.Add(constructedType);
						else
							typeArguments.Add(typeParameter);
					}
					else
						typeArguments.Add(null);
				// Replaces Member. Later scoring and ResolveParameterTypes read the constructed
				// signature from this point on.
				Member = new ConstructedTypeMemberDefinition(Member, typeArguments, Member.DeclaringType, typeInferenceProcessor.IsCaseSensitive);
			}

			/// <summary>
			/// Resolves the <see cref="ITypeDefinition"/> instances associated with each parameter.
			/// </summary>
			/// <param name="scopeManager">The <see cref="ResolverScopeManager"/> to work against.</param>
			public void ResolveParameterTypes(ResolverScopeManager scopeManager)
			{
				// Check for anything to do
				if (parameterTypes != null)
					return;

				// Resolve type definitions for parameters
				IParameterDefinitionCollection parameters = Member.Parameters;
				// Indexed the same way as argumentDataMappings. A null parameter or type leaves a
				// null entry, which ScoreForArgumentTypes scores as unresolved.
				parameterTypes = new ITypeDefinition[parameters == null ? 0 : parameters.Count];
				if (parameters != null)
					for (int j = 0; j < parameters.Count; j++)
					{
						IParameterDefinition parameter = parameters[j];
						if ((parameter != null) &&
							(parameter.Type != null))
							parameterTypes[j] = scopeManager.ResolverData.Resolver.ResolveToTypeDefinition(scopeManager, Member, parameter.Type);
					}
			}

			/// <summary>
			/// Scores the method based on its ability to accept the number of arguments.
			/// </summary>
			/// <param name="argumentCount">The number of arguments.</param>
			public void ScoreForArgumentCount(int argumentCount)
			{
				// Initialize
				Score = 0;

				// Handle extension method
				if (Member.ExtensionType != null)
					argumentCount++;

				// Check argument count
				if (argumentCount < minParameterCount)
					// The provided argument count does not satisfy the minimum required, so the score is very low and it should not be picked
					Score -= 300 * 1000 + (minParameterCount - argumentCount);
				else if (maxParameterCount < int.MaxValue)
				{
					// There is a maximum number of parameters that cannot be exceeded
					if (argumentCount > maxParameterCount)
						Score -= 300 * 1000 + 10 * (argumentCount - maxParameterCount);
				}
			}

			/// <summary>
			/// Performs scoring on the overload to check for argument matching.
			/// </summary>
			/// <param name="argumentDataList">The list of <see cref="ArgumentData"/> objects to map.</param>
			public void ScoreForArgumentMatching(IList<ArgumentData> argumentDataList)
			{
				// Initialize
				Score = 0;

				// Check for anything to do
				if (argumentDataMappings == null)
					return;

				// Review each mapping
				for (int i = 0; i < argumentDataMappings.Length; i++)
				{
					// Review the mapping
					if (argumentDataMappings[i] == null)
					{
						// Required missing slots cost 201000 and optional ones 200001. Both
						// outweigh type penalties, but a required gap costs more.
						if (i < minParameterCount)
						{
							// Skipped a required parameter
							Score -= 201000;
						}
						else
						{
							// Skipped an optional parameter
							Score -= 200001;
						}
					}
				}

				// Check for an argument that does not have a parameter mapping
				if (argumentDataList != null)
				{
					// A named argument that was never placed in a slot means no parameter had that
					// name.
					foreach (ArgumentData argumentData in argumentDataList)
						if ((argumentData != null) &&
							(argumentData.Argument != null) &&
							(!string.IsNullOrEmpty(argumentData.Argument.Name)) &&
							(!argumentDataMappings.Contains(argumentData)))
						{
							// Mapped a parameter name incorrectly
							Score -= 200100;
						}
				}
			}

			/// <summary>
			/// Performs scoring on the overload to check if the argument types match.
			/// </summary>
			/// <param name="scopeManager">The <see cref="ResolverScopeManager"/> to work against.</param>
			public void ScoreForArgumentTypes(ResolverScopeManager scopeManager)
			{
				// Initialize
				Score = 0;

				// Check for anything to do
				if ((argumentDataMappings == null) ||
					(parameterTypes == null))
					return;

				// Review each mapping
				for (int i = 0; i < argumentDataMappings.Length; i++)
				{
					// Score the mapping
					ArgumentData argumentData = argumentDataMappings[i];
					if (argumentData != null)
					{
						ITypeDefinition argType = argumentData.Type;
						ITypeDefinition parameterType = parameterTypes[i];
						if ((argType != null) &&
							(parameterType != null))
						{
							// Handle parameter arrays
							if ((hasParameterArray) &&
								(i == argumentDataMappings.Length - 1) &&
								(parameterArrayArgumentDataMappings != null))
							{
								// Starts at 1 because index 0 is the argument already in the
								// params slot (argType). All params arguments are folded into one
								// common type. If they have none, scoring stops early at -10, and
								// later parameters are not scored.
								for (int j = 1; j < parameterArrayArgumentDataMappings.Length; j++)
								{
									argType = scopeManager.GetCommonType(argType, parameterArrayArgumentDataMappings[j].Type);
									if (argType == null)
									{
										Score -= 10;
										return;
									}
								}

								// Reduce the parameter to the element type since the arguments within the parameter array can be more derived
								if (parameterType.IsArray)
									parameterType = parameterType.ElementType;
							}

							// Handle the fact that both the argument and the parameter are delegates and have different return types and/or different number of parameters
							if ((argType.Kind == TypeDefinitionKind.Delegate) &&
								(parameterType.Kind == TypeDefinitionKind.Delegate))
							{
								ITypeMemberDefinitionCollection argMembers = argType.Members;
								ITypeMemberDefinitionCollection paramMembers = parameterType.Members;
								if ((argMembers != null) &&
									(paramMembers != null))
								{
									// A delegate's shape is read from its Invoke member; only the
									// first overload is compared.
									IEnumerable<ITypeMemberDefinition> argInvokeEnumerable = argMembers["Invoke", scopeManager.ResolverData.Resolver.IsCaseSensitive];
									IEnumerable<ITypeMemberDefinition> paramInvokeEnumerable = paramMembers["Invoke", scopeManager.ResolverData.Resolver.IsCaseSensitive];
									if ((argInvokeEnumerable != null) &&
										(paramInvokeEnumerable != null))
									{
										ITypeMemberDefinition argInvokeMember = argInvokeEnumerable.FirstOrDefault();
										ITypeMemberDefinition paramInvokeMember = paramInvokeEnumerable.FirstOrDefault();
										if ((argInvokeMember != null) &&
											(paramInvokeMember != null))
										{
											int argParamCount = (argInvokeMember.Parameters == null ? 0 : argInvokeMember.Parameters.Count);
											int paramParamCount = (paramInvokeMember.Parameters == null ? 0 : paramInvokeMember.Parameters.Count);
											if (argParamCount == paramParamCount)
											{
												ITypeReference argReturnType = argInvokeMember.ReturnType;
												if (argReturnType == null)
												{
													// An anonymous function with no declared return type
													// takes the type of its return expression.
													AnonymousFunctionDefinition anonFuncDef = argType as AnonymousFunctionDefinition;
													if (anonFuncDef != null)
														argReturnType = scopeManager.ResolverData.Resolver.ResolveToTypeDefinition(scopeManager, anonFuncDef.ReturnExpression);
												}
												ITypeReference paramReturnType = paramInvokeMember.ReturnType;
												// Compared by reference, so equivalent but separate
												// type instances still cost 1.
												if (argReturnType != paramReturnType)
													Score -= 1;
											}
											else
												Score -= Math.Abs(argParamCount - paramParamCount);
										}
									}
								}
							}

							// Get the inheritance distance
							int? inheritanceDistance = scopeManager.GetInheritanceDistance(argType, parameterType, null);
							// No inheritance path scores -1000 and the member stays a candidate;
							// it is not removed.
							if (!inheritanceDistance.HasValue)
							{
								// Completely non-matching
								// NOTE: These should technically be removed by a preceding filter, but they are scored here in case it is necessary
								Score -= 1000;
							}
							else
							{
								// Score the inheritance distance
								int inheritanceScore = inheritanceDistance.Value;
								// A negative distance is multiplied by -10. Example: distance -2
								// becomes 20, which then costs 200. Distance +2 costs only 20.
								if (inheritanceScore < 0)
								{
									// The parameter is less derived than the argument, reduce the score
									inheritanceScore *= -10;
								}
								// Distances for params parameters cost four times as much, so an
								// exact non-params overload is preferred.
								Score -= 10 * inheritanceScore * (Member.Parameters[i].IsParameterArray ? 4 : 1);
							}
						}
						else
						{
							// Should never get here, but just in case
							// NOTE: Usually means an expression could not be resolved because of a type that could not be found in the reflection model
							Score -= 10;
						}
					}
					else
						// Skipped an optional parameter
						Score -= 10000;
				}
			}

			/// <summary>
			/// Returns a <see cref="System.String"/> that represents this instance.
			/// </summary>
			/// <returns>A <see cref="System.String"/> that represents this instance.</returns>
			public override string ToString()
			{
				StringBuilder builder = new StringBuilder();
				builder.Append("OverloadResolution[Score=");
				builder.Append(Score);
				builder.Append(", Parameters (");
				builder.Append(Member.Parameters == null ? 0 : Member.Parameters.Count);
				builder.Append(")");
				if ((Member.Parameters != null) &&
					(Member.Parameters.Count > 0))
				{
					builder.Append(": ");
					bool first = true;
					foreach (IParameterDefinition parameter in Member.Parameters)
					{
						if (!first)
							builder.Append(", ");
						// Parameters with no type are left out of the text, and a separator is
						// added only after a typed entry.
						if (parameter.Type != null)
						{
							builder.Append(parameter.Type.QualifiedName);
							first = false;
						}
					}
				}
				builder.Append("]");
				return builder.ToString();
			}

			#endregion
		}

		#endregion
	}
}
