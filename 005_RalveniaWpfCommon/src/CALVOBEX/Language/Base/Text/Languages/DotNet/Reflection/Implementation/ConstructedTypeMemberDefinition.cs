/*
 * Represents a member of a constructed type whose return type and parameter types are resolved by
 * binding generic parameters to arguments. Parameters and return type are built lazily from the
 * wrapped member and cached. Each parameter is wrapped so its type resolves back through this
 * member. Bindings come first from the member's own type arguments, then from the declaring type
 * chain.
 */
using System;
using System.Collections.Generic;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation
{
	internal class ConstructedTypeMemberDefinition : WrappedTypeMemberDefinitionBase
	{
		private ITypeDefinition declaringType;
		private bool isCaseSensitive;
		private ParameterDefinitionCollection parameters;
		private ITypeReference returnType;
		private TypeReferenceCollection typeArguments;
		
		public ConstructedTypeMemberDefinition(ITypeMemberDefinition wrappedMemberDef, TypeReferenceCollection typeArguments, ITypeDefinition declaringType, bool isCaseSensitive) : base(wrappedMemberDef)
		{
			this.typeArguments = typeArguments;
			this.declaringType = declaringType;
			this.isCaseSensitive = isCaseSensitive;
		}
		
		/// <summary>
		/// Called by ConstructedParameterDefinition as well as by ReturnType. It works like the
		/// type-level version but seeds the mappings from this member first, so for a method
		/// M&lt;T&gt; declared in a type with its own T, the method's binding wins.
		/// </summary>
		internal ITypeReference ConstructTypeReference(ITypeReference typeRef)
		{
			if (typeRef != null)
			{
				IQualifiedName qualifiedName = typeRef.QualifiedName;
				if (qualifiedName != null)
				{
					// Expand any generic type parameters in the QualifiedName
					Dictionary<string, TypeParameterMapping> mappings = new Dictionary<string, TypeParameterMapping>();
					
					this.MapTypeParameters(mappings);
					
					TypeParameterMapping mapping = QualifiedName.GetTypeParameterMapping(qualifiedName, mappings, this.isCaseSensitive);
					
					if (mapping != null && mapping.TypeDefinition != null)
					{
						// The identifier refers to a single mapped generic type, so just use that.
						typeRef = mapping.TypeDefinition.ApplyPointerLevelAndArrayRanks(qualifiedName.PointerLevel, qualifiedName.HasArrayRankSpecifiers ? qualifiedName.ArrayRankSpecifiers : null);
					}
					else
					{
						IQualifiedName constructedQualifiedName = QualifiedName.Construct(qualifiedName, mappings, this.isCaseSensitive);
						if (qualifiedName != constructedQualifiedName)
						{
							typeRef = constructedQualifiedName.CreateTypeReference();
						}
					}
				}
			}

			return typeRef;
		}
		
		private void MapTypeParameters(IDictionary<string, TypeParameterMapping> mappings)
		{
			// The member's own bindings apply only when argument and parameter counts match
			// exactly. A null argument list, as passed by ConstructedTypeDefinition.Members, skips
			// this step and leaves only the declaring types' bindings.
			if (this.typeArguments != null && this.TypeParameters != null && this.typeArguments.Count == this.TypeParameters.Count)
			{
				// Bind this member's type arguments to its type parameters:
				for (int i = 0; i < this.typeArguments.Count; i++)
				{
					ITypeReference typeArg = this.typeArguments[i];
					ITypeParameter typeParam = this.TypeParameters[i];
					if (typeArg != null && typeParam != null && !String.IsNullOrEmpty(typeParam.Name))
					{
						string paramId = !this.isCaseSensitive ? typeParam.Name.ToUpperInvariant() : typeParam.Name;
						
						if (!mappings.ContainsKey(paramId))
						{
							mappings[paramId] = new TypeParameterMapping(typeArg);
						}
					}
				}
			}

			// Runs after the member's own entries are added, so those entries cannot be
			// overwritten; a null declaring type adds nothing.
			ConstructedTypeDefinition.MapTypeParameters(this.declaringType, mappings, this.isCaseSensitive);
		}
		
		public override ITypeDefinition DeclaringType
		{
			get
			{
				return this.declaringType;
			}
		}
		
		public override bool IsGenericMethodDefinition
		{
			get
			{
				// Constructed type definitions are never generic but type *replaced*
				return false;
			}
		}
		
		public override IParameterDefinitionCollection Parameters
		{
			get
			{
				if (this.parameters == null)
				{
					// Built once, with one wrapper per wrapped parameter in the same order, then
					// locked read-only; a wrapped member with no parameters gives an empty list.
					this.parameters = new ParameterDefinitionCollection();

					if (this.WrappedTypeMemberDefinition.Parameters != null)
					{
						foreach (IParameterDefinition parameter in this.WrappedTypeMemberDefinition.Parameters)
						{
							this.parameters.Add(new ConstructedParameterDefinition(parameter, this));
						}
					}
					
					this.parameters.IsReadOnlyCore = true;
				}
				return this.parameters;
			}
		}
		
		public override ITypeReference ReturnType
		{
			get
			{
				// Cached after the first resolution; a null result is recomputed on each access.
				if (this.returnType == null)
				{
					this.returnType = ConstructTypeReference(this.WrappedTypeMemberDefinition.ReturnType);
				}
				return this.returnType;
			}
		}

		public override string ToString()
		{
			return "ConstructedTypeMemberDefinition[Name=" + this.Name + "]";
		}

		public override ITypeReferenceCollection TypeArguments
		{
			get
			{
				if (this.typeArguments == null)
				{
					return TypeReferenceCollection.Empty;
				}
				return this.typeArguments;
			}
		}
	}
}
