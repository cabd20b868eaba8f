/*
 * Forwards every ITypeDefinition member to one wrapped definition supplied at construction. A
 * subclass can override only the virtual properties it needs to change and inherits the rest. The
 * wrapped instance is fixed once the constructor runs and is exposed through
 * WrappedTypeDefinition, so callers can reach the underlying values beneath any overrides.
 */
using System;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation
{
	/// <summary>
	/// Provides a base class for wrapped <see cref="ITypeDefinition"/> instances.
	/// </summary>
	internal abstract class WrappedTypeDefinitionBase : ITypeDefinition
	{
		/// <summary>
		/// The wrapped <see cref="ITypeDefinition"/> instance.
		/// </summary>
		private ITypeDefinition wrappedTypeDef;

		/// <summary>
		/// Initializes a new instance of the <see cref="WrappedTypeDefinitionBase"/> class.
		/// </summary>
		/// <param name="wrappedTypeDef">The wrapped <see cref="ITypeDefinition"/> instance.</param>
		protected WrappedTypeDefinitionBase(ITypeDefinition wrappedTypeDef)
		{
			// Validate the parameters
			if (wrappedTypeDef is null) throw new ArgumentNullException("wrappedTypeDef");
			
			// The reference is never reassigned, so every forwarding member reads the same
			// instance. Because a null argument is rejected just above, none of the getters below
			// need their own null check.
			this.wrappedTypeDef = wrappedTypeDef;
		}

		#region ITypeDefinition Members
		
		/// <summary>
		/// Each property in this region returns the wrapped definition's value unchanged.
		/// Overriding one property does not affect the others, because each reads the wrapped
		/// instance directly rather than going through another member of this class.
		/// </summary>
		public virtual TypeAccess Access
		{
			get
			{
				return wrappedTypeDef.Access;
			}
		}

		public virtual int ArrayRank
		{
			get
			{
				return wrappedTypeDef.ArrayRank;
			}
		}

		public virtual IAssemblyName AssemblyName
		{
			get
			{
				return wrappedTypeDef.AssemblyName;
			}
		}

		public virtual ITypeReferenceCollection BaseTypes
		{
			get
			{
				return wrappedTypeDef.BaseTypes;
			}
		}

		public virtual ITypeDefinition DeclaringType
		{
			get
			{
				return wrappedTypeDef.DeclaringType;
			}
		}

		public virtual string DocumentationComment
		{
			get
			{
				return wrappedTypeDef.DocumentationComment;
			}
		}

		public virtual ITypeDefinition ElementType
		{
			get
			{
				return wrappedTypeDef.ElementType;
			}
		}

		public virtual string FullName
		{
			get
			{
				return wrappedTypeDef.FullName;
			}
		}

		/// <summary>
		/// This method is not virtual, so a subclass cannot change which namespace declaration is
		/// returned for a location; the answer is always the wrapped definition's.
		/// </summary>
		public INamespaceDeclaration GetNamespaceDeclaration(ISourceFileLocation location)
		{
			return wrappedTypeDef.GetNamespaceDeclaration(location);
		}

		public virtual bool IsAbstract
		{
			get
			{
				return wrappedTypeDef.IsAbstract;
			}
		}

		public virtual bool IsAdvanced
		{
			get
			{
				return wrappedTypeDef.IsAdvanced;
			}
		}

		/// <summary>
		/// Unlike its neighbours, IsAnonymous is not virtual, so a wrapper always reports the
		/// wrapped type's value here, whatever a subclass overrides.
		/// </summary>
		public bool IsAnonymous
		{
			get
			{
				return wrappedTypeDef.IsAnonymous;
			}
		}

		public virtual bool IsArray
		{
			get
			{
				return wrappedTypeDef.IsArray;
			}
		}

		public virtual bool IsByReference
		{
			get
			{
				return wrappedTypeDef.IsByReference;
			}
		}

		public virtual bool IsExtension
		{
			get
			{
				return wrappedTypeDef.IsExtension;
			}
		}

		public virtual bool IsGenericType
		{
			get
			{
				return wrappedTypeDef.IsGenericType;
			}
		}

		public virtual bool IsGenericTypeDefinition
		{
			get
			{
				return wrappedTypeDef.IsGenericTypeDefinition;
			}
		}

		public virtual bool IsHidden
		{
			get
			{
				return wrappedTypeDef.IsHidden;
			}
		}

		public virtual bool IsNested
		{
			get
			{
				return wrappedTypeDef.IsNested;
			}
		}

		public virtual bool IsObsolete
		{
			get
			{
				return wrappedTypeDef.IsObsolete;
			}
		}

		public virtual bool IsPointer
		{
			get
			{
				return wrappedTypeDef.IsPointer;
			}
		}

		public virtual bool IsSealed
		{
			get
			{
				return wrappedTypeDef.IsSealed;
			}
		}

		public virtual bool IsStandardModule
		{
			get
			{
				return wrappedTypeDef.IsStandardModule;
			}
		}

		public virtual bool IsTypeDefinition
		{
			get
			{
				return wrappedTypeDef.IsTypeDefinition;
			}
		}

		public virtual bool IsTypeParameter
		{
			get
			{
				return wrappedTypeDef.IsTypeParameter;
			}
		}

		public virtual TypeDefinitionKind Kind
		{
			get
			{
				return wrappedTypeDef.Kind;
			}
		}

		/// <summary>
		/// Returns whatever collection the wrapped definition returns. A subclass that needs to
		/// add, hide or replace members must override this property, and likewise NestedTypes or
		/// BaseTypes for those lists.
		/// </summary>
		public virtual ITypeMemberDefinitionCollection Members
		{
			get
			{
				return wrappedTypeDef.Members;
			}
		}

		public virtual string Name
		{
			get
			{
				return wrappedTypeDef.Name;
			}
		}

		public virtual string Namespace
		{
			get
			{
				return wrappedTypeDef.Namespace;
			}
		}

		public virtual ITypeDefinitionCollection NestedTypes
		{
			get
			{
				return wrappedTypeDef.NestedTypes;
			}
		}

		public virtual IQualifiedName QualifiedName
		{
			get
			{
				return wrappedTypeDef.QualifiedName;
			}
		}

		public virtual ISourceFileLocationCollection SourceFileLocations
		{
			get
			{
				return wrappedTypeDef.SourceFileLocations;
			}
		}

		public virtual ITypeReferenceCollection TypeArguments
		{
			get
			{
				return wrappedTypeDef.TypeArguments;
			}
		}

		public virtual ITypeParameterCollection TypeParameters
		{
			get
			{
				return wrappedTypeDef.TypeParameters;
			}
		}

		#endregion

		/// <summary>
		/// Gets the wrapped <see cref="ITypeDefinition"/> instance.
		/// </summary>
		/// <value>The <see cref="ITypeDefinition"/> instance being wrapped.</value>
		public ITypeDefinition WrappedTypeDefinition
		{
			// Returns the instance passed to the constructor, bypassing any overrides a subclass
			// makes to the forwarding members above.
			get
			{
				return wrappedTypeDef;
			}
		}
	}
}
