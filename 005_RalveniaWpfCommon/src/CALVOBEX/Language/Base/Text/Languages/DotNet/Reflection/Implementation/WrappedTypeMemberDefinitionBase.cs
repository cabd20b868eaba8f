/*
 * Forwards every ITypeMemberDefinition property to one wrapped member definition supplied at
 * construction. Because all of these properties are virtual, a subclass can adjust selected
 * answers, such as the return type or parameters, and inherit the rest.
 * WrappedTypeMemberDefinition exposes the original instance beneath any overrides.
 */
using System;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation
{
	/// <summary>
	/// Provides a base class for wrapped <see cref="ITypeMemberDefinition"/> instances.
	/// </summary>
	internal abstract class WrappedTypeMemberDefinitionBase : ITypeMemberDefinition
	{
		/// <summary>
		/// The wrapped <see cref="ITypeMemberDefinition"/> instance.
		/// </summary>
		private ITypeMemberDefinition wrappedMemberDef;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="WrappedTypeMemberDefinitionBase"/> class.
		/// </summary>
		/// <param name="wrappedMemberDef">The wrapped <see cref="ITypeMemberDefinition"/> instance.</param>
		protected WrappedTypeMemberDefinitionBase(ITypeMemberDefinition wrappedMemberDef)
		{
			// Validate the parameters
			if (wrappedMemberDef is null) throw new ArgumentNullException("wrappedMemberDef");
			
			// Set once and never replaced, and known to be non-null from the check above, so the
			// getters read it without further checks.
			this.wrappedMemberDef = wrappedMemberDef;
		}

		#region ITypeMemberDefinition Members
		
		/// <summary>
		/// Each property in this region returns the wrapped member's value unchanged. Access,
		/// GetterAccess and SetterAccess each read the wrapped member separately, so overriding
		/// Access alone leaves the getter and setter access as the wrapped member reports them.
		/// </summary>
		public virtual TypeMemberAccess Access
		{
			get
			{
				return wrappedMemberDef.Access;
			}
		}

		public virtual ITypeDefinition DeclaringType
		{
			get
			{
				return wrappedMemberDef.DeclaringType;
			}
		}

		public virtual string DocumentationComment
		{
			get
			{
				return wrappedMemberDef.DocumentationComment;
			}
		}

		public virtual ITypeDefinition ExtensionType
		{
			get
			{
				return wrappedMemberDef.ExtensionType;
			}
		}

		public virtual TypeMemberAccess GetterAccess
		{
			get
			{
				return wrappedMemberDef.GetterAccess;
			}
		}

		public virtual bool IsAbstract
		{
			get
			{
				return wrappedMemberDef.IsAbstract;
			}
		}

		public virtual bool IsAdvanced
		{
			get
			{
				return wrappedMemberDef.IsAdvanced;
			}
		}

		public virtual bool IsAsync
		{
			get
			{
				return wrappedMemberDef.IsAsync;
			}
		}

		public virtual bool IsDefault
		{
			get
			{
				return wrappedMemberDef.IsDefault;
			}
		}

		public virtual bool IsDynamicReturnType
		{
			get
			{
				return wrappedMemberDef.IsDynamicReturnType;
			}
		}

		/// <summary>
		/// IsExtension and ExtensionType are forwarded independently. A subclass changing one
		/// should consider overriding the other so the two stay consistent.
		/// </summary>
		public virtual bool IsExtension
		{
			get
			{
				return wrappedMemberDef.IsExtension;
			}
		}

		public virtual bool IsFinal
		{
			get
			{
				return wrappedMemberDef.IsFinal;
			}
		}

		public virtual bool IsGenericMethod
		{
			get
			{
				return wrappedMemberDef.IsGenericMethod;
			}
		}

		public virtual bool IsGenericMethodDefinition
		{
			get
			{
				return wrappedMemberDef.IsGenericMethodDefinition;
			}
		}

		public virtual bool IsHidden
		{
			get
			{
				return wrappedMemberDef.IsHidden;
			}
		}

		public virtual bool IsImplicitDefaultConstructor
		{
			get
			{
				return wrappedMemberDef.IsImplicitDefaultConstructor;
			}
		}

		public virtual bool IsLiteral
		{
			get
			{
				return wrappedMemberDef.IsLiteral;
			}
		}

		public virtual bool IsObsolete
		{
			get
			{
				return wrappedMemberDef.IsObsolete;
			}
		}

		public virtual bool IsReadOnly
		{
			get
			{
				return wrappedMemberDef.IsReadOnly;
			}
		}

		public virtual bool IsStatic
		{
			get
			{
				return wrappedMemberDef.IsStatic;
			}
		}

		public virtual bool IsVirtual
		{
			get
			{
				return wrappedMemberDef.IsVirtual;
			}
		}

		public virtual bool IsWriteOnly
		{
			get
			{
				return wrappedMemberDef.IsWriteOnly;
			}
		}

		public virtual TypeMemberDefinitionKind Kind
		{
			get
			{
				return wrappedMemberDef.Kind;
			}
		}

		public virtual string Name
		{
			get
			{
				return wrappedMemberDef.Name;
			}
		}

		public virtual IParameterDefinitionCollection Parameters
		{
			get
			{
				return wrappedMemberDef.Parameters;
			}
		}

		/// <summary>
		/// A subclass that substitutes a different return type overrides only this property.
		/// Parameters, TypeArguments and TypeParameters still come from the wrapped member unless
		/// they are overridden too.
		/// </summary>
		public virtual ITypeReference ReturnType
		{
			get
			{
				return wrappedMemberDef.ReturnType;
			}
		}

		public virtual TypeMemberAccess SetterAccess
		{
			get
			{
				return wrappedMemberDef.SetterAccess;
			}
		}

		public virtual ISourceFileLocation SourceFileLocation
		{
			get
			{
				return wrappedMemberDef.SourceFileLocation;
			}
		}

		public virtual ITypeReferenceCollection TypeArguments
		{
			get
			{
				return wrappedMemberDef.TypeArguments;
			}
		}

		public virtual ITypeParameterCollection TypeParameters
		{
			get
			{
				return wrappedMemberDef.TypeParameters;
			}
		}

		#endregion

		/// <summary>
		/// Gets the wrapped <see cref="ITypeMemberDefinition"/> instance.
		/// </summary>
		/// <value>The <see cref="ITypeMemberDefinition"/> instance being wrapped.</value>
		public ITypeMemberDefinition WrappedTypeMemberDefinition
		{
			// Returns the instance given to the constructor, regardless of any overrides in a
			// subclass.
			get
			{
				return wrappedMemberDef;
			}
		}
	}
}
