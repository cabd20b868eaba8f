/*
 * Presents a parameter of a constructed member. Every flag, the name and the source location are
 * read straight from the wrapped parameter. The type is resolved through the declaring member, so
 * generic type parameters are replaced by the arguments bound on that member and on its declaring
 * types. Both constructor arguments are required, and a null for either throws.
 */
using System;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation
{
	internal class ConstructedParameterDefinition : IParameterDefinition, IReflectionDefinition
	{
		private ConstructedTypeMemberDefinition declaringMember;
		private IParameterDefinition wrappedParameterDef;
		private ITypeReference type;
		
		internal ConstructedParameterDefinition(IParameterDefinition wrappedParameterDef, ConstructedTypeMemberDefinition declaringMember)
		{
			if (wrappedParameterDef == null)
				throw new ArgumentNullException("wrappedParameterDef");
			
			if (declaringMember == null)
				throw new ArgumentNullException("declaringMember");
			
			this.wrappedParameterDef	= wrappedParameterDef;
			this.declaringMember		= declaringMember;
		}
		
		public ITypeMemberDefinition DeclaringMember
		{
			get
			{
				return this.declaringMember;
			}
		}
	
		public bool IsByReference
		{
			get
			{
				return this.wrappedParameterDef.IsByReference;
			}
		}
		
		public bool IsDynamicType
		{
			get
			{
				// Always reports false, whatever the wrapped parameter says.
				return false;
			}
		}
		
		public bool IsExtension
		{
			get
			{
				return this.wrappedParameterDef.IsExtension;
			}
		}
		
		public bool IsOptional
		{
			get
			{
				return this.wrappedParameterDef.IsOptional;
			}
		}
		
		public bool IsOutput
		{
			get
			{
				return this.wrappedParameterDef.IsOutput;
			}
		}
		
		public bool IsParameterArray
		{
			get
			{
				return this.wrappedParameterDef.IsParameterArray;
			}
		}
		
		public string Name
		{
			get
			{
				return this.wrappedParameterDef.Name;
			}
		}
		
		public ISourceFileLocation SourceFileLocation
		{
			get
			{
				return this.wrappedParameterDef.SourceFileLocation;
			}
		}

		public override string ToString()
		{
			return "ConstructedParameterDefinition[Name=" + this.Name + "]";
		}
		
		public ITypeReference Type
		{
			get
			{
				// The resolved type is computed on first access and cached; if resolution yields
				// null, the work is repeated on every call. For example, a wrapped parameter of
				// type T, on a member of a type constructed with T bound to String, resolves to
				// String.
				if (this.type == null)
				{
					this.type = this.declaringMember.ConstructTypeReference(this.wrappedParameterDef.Type);
				}
				return this.type;
			}
		}
	}
}
