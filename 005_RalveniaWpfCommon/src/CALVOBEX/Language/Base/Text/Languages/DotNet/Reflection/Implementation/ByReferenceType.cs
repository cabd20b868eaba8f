/*
 * Represents the by-reference form of an element type by wrapping that type's definition. It
 * reports itself as by-reference, never as an array or pointer, and returns the wrapped definition
 * as its element type.
 */
namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation
{
	internal class ByReferenceType : WrappedTypeDefinitionBase
	{
		public ByReferenceType(ITypeDefinition elementType) : base(elementType)
		{}
		
		private static string Suffix
		{
			get
			{
				return "&";
			}
		}
		
		public override ITypeDefinition ElementType
		{
			get
			{
				return this.WrappedTypeDefinition;
			}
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
				return true;
			}
		}
		
		public override bool IsPointer
		{
			get
			{
				return false;
			}
		}
		
		public override string Name
		{
			get
			{
				// Adds the ampersand from Suffix to the inherited name, so a base name of Buffer
				// becomes Buffer&.
				return base.Name + Suffix;
			}
		}
		
		public override string ToString()
		{
			return "ByReferenceType[ElementType=" + (this.ElementType != null ? this.ElementType.ToString() : null) + "]";
		}
	}
}
