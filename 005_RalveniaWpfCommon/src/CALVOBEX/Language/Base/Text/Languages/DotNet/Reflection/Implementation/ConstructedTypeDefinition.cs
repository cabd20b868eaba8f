/*
 * Represents a generic type definition whose type parameters are bound to concrete type arguments.
 * Base types, members and nested types are built lazily from the wrapped definition on first
 * access. Each is wrapped so its types resolve through this object's bindings, and the list is
 * then locked read-only. To resolve a type, the code walks outward from a type through its
 * declaring types, collects parameter-to-argument mappings and substitutes them into qualified
 * names. A nested type given no arguments of its own takes them from the enclosing constructed
 * types when it is created.
 */
using System;
using System.Collections.Generic;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation
{
	internal class ConstructedTypeDefinition : WrappedTypeDefinitionBase
	{
		private TypeReferenceCollection baseTypes;
		private ITypeDefinition declaringType;
		private bool isCaseSensitive;
		private TypeMemberDefinitionCollection members;
		private TypeDefinitionCollection nestedTypes;
		private IQualifiedName qualifiedName;
		private TypeReferenceCollection typeArguments;
		
		public ConstructedTypeDefinition(ITypeDefinition wrappedTypeDef, TypeReferenceCollection typeArguments, ITypeDefinition declaringType, bool isCaseSensitive) : base(wrappedTypeDef)
		{
			this.typeArguments = typeArguments;
			this.declaringType = declaringType;
			this.isCaseSensitive = isCaseSensitive;

			// The implicit fill-in runs only when there is a declaring type, the wrapped type has
			// type parameters and no arguments were passed, as happens when NestedTypes wraps a
			// nested generic type.
			if (declaringType != null && wrappedTypeDef.TypeParameters.Count > 0)
			{
				if ((typeArguments == null || typeArguments.Count == 0))
				{
					// Fill in the TypeArguments as they're inherited
					this.UpdateToImplicitTypeArguments();
				}
			}
		}
		
		/// <summary>
		/// Mappings are rebuilt on every call from this type and its declaring chain. If the whole
		/// name is one mapped parameter, the mapped definition is returned with the name's pointer
		/// level and array ranks reapplied, so T[] with T bound to Int32 gives an Int32 array.
		/// Otherwise parameters inside the name are substituted, and a new reference is created
		/// only when Construct returns a different name object.
		/// </summary>
		private ITypeReference ConstructTypeReference(ITypeReference typeRef)
		{
			if (typeRef != null)
			{
				IQualifiedName qualifiedName = typeRef.QualifiedName;
				if (qualifiedName != null)
				{
					// Expand any generic type parameters in the QualifiedName
					Dictionary<string, TypeParameterMapping> mappings = new Dictionary<string, TypeParameterMapping>();
					
					ConstructedTypeDefinition.MapTypeParameters(this, mappings, this.isCaseSensitive);
					
					TypeParameterMapping mapping = Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation.QualifiedName.GetTypeParameterMapping(qualifiedName, mappings, this.isCaseSensitive);
					
					if (mapping != null && mapping.TypeDefinition != null)
					{
						// The identifier refers to a single mapped generic type, so just use that.
						typeRef = mapping.TypeDefinition.ApplyPointerLevelAndArrayRanks(qualifiedName.PointerLevel, qualifiedName.HasArrayRankSpecifiers ? qualifiedName.ArrayRankSpecifiers : null);
					}
					else
					{
						IQualifiedName constructedQualifiedName = Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation.QualifiedName.Construct(qualifiedName, mappings, this.isCaseSensitive);
						if (qualifiedName != constructedQualifiedName)
						{
							typeRef = constructedQualifiedName.CreateTypeReference();
						}
					}
				}
			}

			return typeRef;
		}
		
		/// <summary>
		/// Walks from typeDef outward through its declaring types. Existing keys are never
		/// overwritten, so an inner type's binding shadows an outer one with the same parameter
		/// name. A level contributes only when its argument and parameter counts match, and null
		/// arguments or unnamed parameters are skipped.
		/// </summary>
		internal static void MapTypeParameters(ITypeDefinition typeDef, IDictionary<string, TypeParameterMapping> mappings, bool isCaseSensitive)
		{
			if (mappings != null)
			{
				while (typeDef != null)
				{
					if (typeDef.IsGenericType && typeDef.TypeArguments != null && typeDef.TypeParameters != null && typeDef.TypeArguments.Count == typeDef.TypeParameters.Count)
					{
						for (int i = 0; i < typeDef.TypeArguments.Count; i++)
						{
							ITypeReference typeArg = typeDef.TypeArguments[i];
							ITypeParameter typeParam = typeDef.TypeParameters[i];
							if (typeArg != null && typeParam != null && !String.IsNullOrEmpty(typeParam.Name))
							{
								string paramId = !isCaseSensitive ? typeParam.Name.ToUpperInvariant() : typeParam.Name;
										
								if (!mappings.ContainsKey(paramId))
								{
									mappings[paramId] = new TypeParameterMapping(typeArg);
								}
							}
						}
					}
					typeDef = typeDef.DeclaringType;
				}
			}
		}
		
		private void UpdateToImplicitTypeArguments()
		{
			// Fill in the TypeArguments as they're inherited:
			ITypeParameterCollection typeParameters = this.WrappedTypeDefinition.TypeParameters;
			if (typeParameters != null)
			{
				// The new list is assigned before it is filled. While the loop runs, this type's
				// argument count is below its parameter count, so only the declaring types'
				// bindings apply. For an enclosing type constructed with T bound to Int32, a
				// nested parameter also named T resolves to Int32.
				this.typeArguments = new TypeReferenceCollection();
				foreach (ITypeParameter typeParameter in typeParameters)
				{
					this.typeArguments.Add(ConstructTypeReference(typeParameter));
				}
				this.typeArguments.IsReadOnlyCore = false;
			}
		}

		public override int ArrayRank
		{
			get
			{
				// Don't apply the parent's array rank
				return 0;
			}
		}
		
		public override ITypeReferenceCollection BaseTypes
		{
			get
			{
				// Each base type is resolved through this type's bindings once, then cached as a
				// read-only list; a wrapped type with no base types yields an empty list.
				if (this.baseTypes == null)
				{
					baseTypes = new TypeReferenceCollection();
					
					if (this.WrappedTypeDefinition.BaseTypes != null)
					{
						foreach (ITypeReference baseType in this.WrappedTypeDefinition.BaseTypes)
						{
							baseTypes.Add(ConstructTypeReference(baseType));
						}
					}
					
					baseTypes.IsReadOnlyCore = true;
				}
			
				return baseTypes;
			}
		}
		
		public override ITypeDefinition DeclaringType
		{
			get
			{
				return this.declaringType;
			}
		}
		
		public override ITypeDefinition ElementType
		{
			get
			{
				return null;
			}
		}
		
		/// <summary>
		/// Two instances are equal when the wrapped definitions, the declaring types and the type
		/// arguments all match pairwise. A null argument list and an empty one count as the same,
		/// but any null entry makes the pair unequal.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj == this)
				return true;
			
			ConstructedTypeDefinition constructedTypeDef = obj as ConstructedTypeDefinition;
			if (constructedTypeDef == null)
				return false;

			if (!this.WrappedTypeDefinition.Equals(constructedTypeDef.WrappedTypeDefinition))
				return false;

			if (this.declaringType != null)
			{
				if (constructedTypeDef.declaringType == null || !this.declaringType.Equals(constructedTypeDef.declaringType))
					return false;
			}
			else if (constructedTypeDef.declaringType != null)
				return false;
			
			if (this.typeArguments != null && this.typeArguments.Count > 0)
			{
				if (constructedTypeDef.typeArguments == null || this.typeArguments.Count != constructedTypeDef.typeArguments.Count)
					return false;
				
				for (int i = 0; i < this.typeArguments.Count; i++)
				{
					ITypeReference typeArgument1 = this.typeArguments[i];
					ITypeReference typeArgument2 = constructedTypeDef.typeArguments[i];
					
					if (typeArgument1 == null || typeArgument2 == null || !typeArgument1.Equals(typeArgument2))
						return false;
				}
			}
			else if (constructedTypeDef.typeArguments != null && constructedTypeDef.typeArguments.Count > 0)
				return false;
			
			return true;
		}
		
		public override int GetHashCode()
		{
			// Combines the wrapped hash with the argument count, both of which Equals requires to
			// match; null and empty lists both give 0. Equal instances therefore hash alike, as
			// long as the wrapped definitions' own hashes agree with their Equals.
			return this.WrappedTypeDefinition.GetHashCode() ^ (this.typeArguments != null ? this.typeArguments.Count : 0);
		}
		
		public override bool IsArray
		{
			get
			{
				return false;
			}
		}
		
		public override bool IsByReference
		{
			get
			{
				return false;
			}
		}
		
		public override bool IsGenericTypeDefinition
		{
			get
			{
				return false;
			}
		}
		
		public override bool IsPointer
		{
			get
			{
				return false;
			}
		}
		
		public override bool IsSealed
		{
			get
			{
				return true;
			}
		}
		
		public override bool IsTypeDefinition
		{
			get
			{
				return true;
			}
		}
		
		public override bool IsTypeParameter
		{
			get
			{
				// Constructed type definitions are never generic but type *replaced*
				return false;
			}
		}
		
		public override ITypeMemberDefinitionCollection Members
		{
			get
			{
				if (this.members == null)
				{
					this.members = new TypeMemberDefinitionCollection();

					if (this.WrappedTypeDefinition.Members != null)
					{
						foreach (ITypeMemberDefinition memberDef in this.WrappedTypeDefinition.Members)
						{
							// Members get null type arguments and this as their declaring type. A
							// member's own type parameters stay unbound, while this type's
							// parameters resolve through its bindings.
							this.members.Add(new ConstructedTypeMemberDefinition(memberDef, null, this, this.isCaseSensitive));
						}
					}
					
					this.members.IsReadOnlyCore = true;
				}
				return this.members;
			}
		}
		
		public override ITypeDefinitionCollection NestedTypes
		{
			get
			{
				if (this.nestedTypes == null)
				{
					this.nestedTypes = new TypeDefinitionCollection();

					if (this.WrappedTypeDefinition.NestedTypes != null)
					{
						foreach (ITypeDefinition nestedTypeDef in this.WrappedTypeDefinition.NestedTypes)
						{
							// A nested generic type created here receives no arguments, so its
							// constructor fills them in from this type's bindings.
							this.nestedTypes.Add(new ConstructedTypeDefinition(nestedTypeDef, null, this, this.isCaseSensitive));
						}
					}
				
					this.nestedTypes.IsReadOnlyCore = true;
				}
				return this.nestedTypes;
			}
		}
		
		public override IQualifiedName QualifiedName
		{
			get
			{
				if (this.qualifiedName == null)
				{
					// Built once on demand and cached.
					this.qualifiedName = SourceFileLoader.CreateQualifiedName(this);
				}
				return this.qualifiedName;
			}
		}
		
		public override string ToString()
		{
			return "ConstructedTypeDefinition[FullName=" + this.FullName + "]";
		}
		
		public override ITypeReferenceCollection TypeArguments
		{
			get
			{
				// A null argument list reads as the shared empty collection.
				if (this.typeArguments == null)
				{
					return TypeReferenceCollection.Empty;
				}
				return this.typeArguments;
			}
		}
	}
}
