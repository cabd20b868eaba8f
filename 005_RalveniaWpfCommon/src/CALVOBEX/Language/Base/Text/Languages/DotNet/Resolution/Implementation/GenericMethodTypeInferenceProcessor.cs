using System;
using System.Collections.Generic;
using System.Linq;

using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Resolution.Implementation
{
	/// <summary>
	/// Helper for inferring the types of unspecified type parameters of a generic method invocation.
	/// </summary>
	internal class GenericMethodTypeInferenceProcessor
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="GenericMethodTypeInferenceProcessor"/> class.
		/// </summary>
		public GenericMethodTypeInferenceProcessor(bool isCaseSensitive)
		{
			// Decides whether type parameter names are used as given or upper-cased with the
			// invariant culture before they become dictionary keys; every lookup into the
			// dictionaries built here must apply the same rule.
			this.IsCaseSensitive = isCaseSensitive;
		}

		/// <summary>
		/// Gets a value indicating if the processor is using a case sensitive comparison.
		/// </summary>
		public Boolean IsCaseSensitive { get; private set; }

		/// <summary>
		/// Checks a type parameter of a method to see if its in the set of parameters being inferred and sets a value
		/// in the dictionary as a result.
		/// </summary>
		/// <param name="typeParameterExists"></param>
		/// <param name="qualifiedName"></param>
		private void ContainsGenericMethodParametersRecursive(Dictionary<String, Boolean> typeParameterExists, IQualifiedName qualifiedName)
		{
			if (qualifiedName != null && qualifiedName.HasIdentifiers)
			{
				var identifiers = qualifiedName.Identifiers;
				if (identifiers != null)
				{
					// A single identifier with no type arguments is the only shape that can name a
					// method type parameter directly, for example "T". A name such as "List<T>"
					// goes to the else branch instead.
					if (identifiers.Count == 1 && !identifiers[0].HasTypeArguments && !String.IsNullOrEmpty(identifiers[0].Text))
					{
						// If there is only one identifier, check this identifier is a type parameter
						var key = (IsCaseSensitive) ? identifiers[0].Text : identifiers[0].Text.ToUpperInvariant();
						// Names not in the dictionary are ignored, so a same-named type from
						// elsewhere never adds an entry. Keys are normalized the same way as in
						// GetUnconstructedGenericMethodParameters.
						if (typeParameterExists.ContainsKey(key))
						{
							typeParameterExists[key] = true;
							return;
						}
					}
					else
					{
						// If there is one or more identifiers, check the last identifer if it has type arguments
						var last = identifiers[identifiers.Count - 1];
						// Only the last identifier's type arguments are searched. For
						// "Dictionary<K, List<V>>" this recurses into K, and then into List<V> and
						// V, marking both K and V as used.
						if (last != null && last.HasTypeArguments)
						{
							var args = last.TypeArguments;
							if (args != null)
							{
								foreach (var arg in args)
								{
									if (arg != null)
									{
										ContainsGenericMethodParametersRecursive(typeParameterExists, arg);
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Analyzes the parameter type and argument type to determine their type relationship.
		/// </summary>
		/// <param name="unconstructedGenericMethodParameters">The dictionary of unconstructed generic method parameters. (Input and output)</param>
		/// <param name="parameterType">The parameter type of a method signature.</param>
		/// <param name="argumentType">The argument type used in an invocation with the method signature.</param>
		private void PerformTypeInference(ResolverScopeManager scopeManager, IDictionary<String, ITypeReference> unconstructedGenericMethodParameters,
			ITypeDefinition parameterType, ITypeDefinition argumentType)
		{
			if (parameterType != null && argumentType != null)
			{
				if (parameterType.Kind == TypeDefinitionKind.Delegate && argumentType.Kind == TypeDefinitionKind.Delegate &&
					argumentType.IsAnonymous)
				{
					// This is an anonymous function being passed to a delegate parameter, inference is possible
					var parameterDelegateType = parameterType as ConstructedTypeDefinition;
					if (parameterDelegateType != null && parameterDelegateType.Members != null)
					{
						// Looks the member up by the exact name "Invoke", whatever the case
						// setting; if the delegate type has no such member, nothing is inferred.
						var invokeMethod = parameterDelegateType.Members.FirstOrDefault(m => m.Name == "Invoke");
						if (invokeMethod != null)
						{
							// Found the Invoke method on the delegate's type, evaluate its return type
							var returnType = invokeMethod.ReturnType;
							// Only a return type that is still a type parameter can be inferred
							// from the lambda body; a concrete return type gives nothing to infer.
							if (returnType != null && returnType.IsTypeParameter)
							{
								// Unconstructed/Unresolved return type, try resolving it now
								var returnTypeParam = returnType as ITypeParameter;
								var anonArg = argumentType as AnonymousFunctionDefinition;
								if (returnTypeParam != null && anonArg != null && anonArg.ReturnExpression != null)
								{
									// The anonymous function is rebuilt against the delegate type
									// and the current inferences, so its return expression
									// resolves with the parameter types already known.
									var constructed = new ConstructedAnonymousFunctionDefinition(anonArg, parameterDelegateType,
										unconstructedGenericMethodParameters, scopeManager.ResolverData.Resolver.IsCaseSensitive);

									// Set the derived type
									unconstructedGenericMethodParameters[(IsCaseSensitive) ? returnTypeParam.Name : returnTypeParam.Name.ToUpperInvariant()] =
										scopeManager.ResolverData.Resolver.ResolveToTypeDefinition(scopeManager, constructed.ReturnExpression);
									return;
								}
							}
						}
					}
				}
				else
				{
					// The hierarchy holds the argument type followed by its base types, so a
					// generic parameter can be matched against a constructed base class as well as
					// the argument type itself.
					var typeHeirarchy = scopeManager.ResolverData.Resolver.GetTypeDefinitionInheritanceHierarchy(
						scopeManager, scopeManager.GetContextTypeDefinition(), argumentType);
					if (typeHeirarchy != null)
					{
						// If the parameter type is a generic parameter, bypass checking if its a base class
						if (parameterType.IsTypeParameter)
						{
							// If the parameter type is one that we are still inferring
							if (!String.IsNullOrEmpty(parameterType.Name))
							{
								var key = (IsCaseSensitive) ? parameterType.Name : parameterType.Name.ToUpperInvariant();
								ITypeReference realType;
								// An entry is filled only when it exists and is still null, so the
								// first argument that binds a type parameter wins and later
								// arguments never overwrite it.
								if (unconstructedGenericMethodParameters.TryGetValue(key, out realType) && realType == null)
								{
									// Using the first type because its not currently null and we have no choice
									unconstructedGenericMethodParameters[key] = typeHeirarchy.FirstOrDefault();
									return;
								}
							}
						}
						else
						{
							// If not a generic parameter type, compare its type arguments with those of the argument's base types
							var paramTypeArgs = parameterType.TypeArguments;
							if (paramTypeArgs != null && paramTypeArgs.Count > 0)
							{
								// If the parameter type is generic
								foreach (var typeDef in typeHeirarchy)
								{
									// Only the first hierarchy entry that matches the parameter
									// type is used; either the return below or the break on an
									// argument-count mismatch stops the search.
									if (typeDef != null && scopeManager.IsSame(typeDef, parameterType) != RelationshipValue.False)
									{
										// If its the same as one of the base classes
										var typeDefArgs = typeDef.TypeArguments;
										if (typeDefArgs == null || typeDefArgs.Count != paramTypeArgs.Count)
										{
											// Return if they have a different number of type arguments
											break;
										}
										// Type arguments are paired by position. Matching
										// IList<int> against IList<T> recurses with T and int,
										// which then binds T.
										for (Int32 i = 0; i < typeDefArgs.Count; i++)
										{
											var realTypeArg = typeDefArgs[i] as ITypeDefinition;
											if (realTypeArg != null)
											{
												var typeArgDef = paramTypeArgs[i] as ITypeDefinition;
												if (typeArgDef != null)
												{
													PerformTypeInference(scopeManager, unconstructedGenericMethodParameters, typeArgDef, realTypeArg);
												}
												else if (paramTypeArgs[i] != null)
												{
													var qn = paramTypeArgs[i].QualifiedName;
													// When the parameter's type argument is only a
													// reference, a single-identifier name is checked
													// against the type parameters being inferred.
													if (qn != null && qn.HasIdentifiers && qn.Identifiers.Count == 1)
													{
														var id = qn.Identifiers[0];
														// This check normalizes the identifier text the same
														// way as the dictionary keys.
														if (id != null && !String.IsNullOrEmpty(id.Text) &&
															unconstructedGenericMethodParameters.ContainsKey((IsCaseSensitive) ? id.Text : id.Text.ToUpperInvariant()))
														{
															// The type argument names a type parameter being inferred, use the matching base type's argument
															unconstructedGenericMethodParameters[(IsCaseSensitive) ? id.Text : id.Text.ToUpperInvariant()] = realTypeArg;
														}
													}
												}
											}
										}

										return;
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Gets a dictionary of the member's unconstructed generic type parameters.
		/// </summary>
		/// <param name="memberDef">The method to retrieve unconstructed generic type parameters.</param>
		/// <returns>The dictionary of unconstructed generic type parameters in the method's definition, or null if the method is not generic.
		/// The dictionary is unordered, only contains entries for the unconstructed generic type parameters, so if a parameter name is in use already(shadowed names), it will not be in the dictionary.
		/// The dictionaries keys are the unconstructed generic type parameter names, the dictionary values are null for each type name, used to signify to intialize to null or unknown type,
		/// and for algorithmns to eventually replace the values with the inferred types.
		/// </returns>
		public IDictionary<String, ITypeReference> GetUnconstructedGenericMethodParameters(ITypeMemberDefinition memberDef)
		{
			// Returns null, not an empty dictionary, for non-generic methods and for generic
			// methods with no parameters, so callers must check for null.
			if (memberDef != null && memberDef.IsGenericMethod)
			{
				var typeParameters = memberDef.TypeParameters;
				if (typeParameters != null && typeParameters.Count > 0)
				{
					var methodArgs = memberDef.Parameters;
					if (methodArgs != null && methodArgs.Count > 0)
					{
						// Build a processing list, false indicates has not been found as used in any parameters(unconstructed type parameter or name shadow).
						var typeParameterExists = new Dictionary<String, Boolean>();
						foreach (var typeParameter in typeParameters)
						{
							if (typeParameter != null && !String.IsNullOrEmpty(typeParameter.Name))
							{
								// A duplicate name, including two names that differ only in case
								// when case-insensitive, collapses into one key.
								typeParameterExists[(IsCaseSensitive) ? typeParameter.Name : typeParameter.Name.ToUpperInvariant()] = false;
							}
						}

						// Check if each type parameter is used in each method parameter.
						foreach (var memberParam in methodArgs)
						{
							if (memberParam != null && memberParam.Type != null)
							{
								ContainsGenericMethodParametersRecursive(typeParameterExists, memberParam.Type.QualifiedName);
							}
						}
						
						// Check the method's return types as well
						if (memberDef.ReturnType != null)
						{
							// Type parameters that appear only in the return type are included
							// too, although no argument can bind them directly.
							ContainsGenericMethodParametersRecursive(typeParameterExists, memberDef.ReturnType.QualifiedName);
						}

						// For all that were used in a parameter definition, create an entry in the dictionary with a null value, signifying the type has not been inferred yet
						Dictionary<String, ITypeReference> unconstructedGenericMethodParameters = null;
						// Only parameters marked true are kept. If none were found, the result
						// stays null.
						foreach (var typeParameterResult in typeParameterExists)
						{
							if (typeParameterResult.Value == true)
							{
								// If the name was encountered during processing, create the dictionary if not already and add the entry.
								// Entries are initialized to null, marking them as unknown/unresolved/unconstructed type
								if (unconstructedGenericMethodParameters == null)
								{
									unconstructedGenericMethodParameters = new Dictionary<String, ITypeReference>();
								}
								unconstructedGenericMethodParameters[typeParameterResult.Key] = null;
							}
						}
						return unconstructedGenericMethodParameters;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Performs type inference by evaluating the method's parameter types and the type of the arguments given to the method to infer the type being used as the type parameter.
		/// This is used to eliminate the need to specify the types of type parameters when declaring a variable as only the left hand side type is known for C#'s implicit typed variables,
		/// or even when calling a generic method.
		/// </summary>
		/// <param name="unconstructedGenericMethodParameters">The dictionary of unconstructed generic method parameters. (Input and output)</param>
		/// <param name="parameterTypes">The parameter types of the method, including any generic type parameters from the containing method and containing types.</param>
		/// <param name="argumentTypes">The types passed to the method.</param>
		public void PerformTypeInference(ResolverScopeManager scopeManager, IDictionary<String, ITypeReference> unconstructedGenericMethodParameters,
			ITypeDefinition[] parameterTypes, IEnumerable<ITypeDefinition> argumentTypes)
		{
			// Arguments and parameters are paired by position. Arguments beyond the parameter
			// count are skipped, and null arguments still advance the index.
			if (parameterTypes !=  null && argumentTypes != null)
			{
				Int32 index = 0;
				foreach (var argTypeDef in argumentTypes)
				{
					if (argTypeDef != null && index < parameterTypes.Length)
					{
						var paramTypeDef = parameterTypes[index];
						if (paramTypeDef != null)
						{
							// Check if the parameter type and argument type are directly related(not vice verser or neither)
							if (scopeManager.IsSameOrInherits(argTypeDef, paramTypeDef))
							{
								PerformTypeInference(scopeManager, unconstructedGenericMethodParameters, paramTypeDef, argTypeDef);
							}

							// Check if all the inferred parameter types are resolved, in which case its possible to skip checking the remaining method parameters.
							Boolean allResolved = true;
							// The dictionary must not be null here, or this loop throws. An empty
							// dictionary counts as all resolved and stops after the first non-null
							// parameter.
							foreach (var resultInference in unconstructedGenericMethodParameters)
							{
								if (resultInference.Value == null)
								{
									allResolved = false;
									break;
								}
							}
							if (allResolved)
							{
								break;
							}
						}
					}
					index++;
				}
			}
		}
	}
}
