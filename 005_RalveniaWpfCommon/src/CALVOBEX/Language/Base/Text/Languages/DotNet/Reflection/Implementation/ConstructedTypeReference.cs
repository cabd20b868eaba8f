/*
 * Type reference that carries its own type arguments and appends their count to its name after a
 * backtick, so a base name List with two arguments reads List`2.
 */
namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation
{
	internal class ConstructedTypeReference : TypeReference
	{
		internal TypeReferenceCollection typeArguments;

		public override string Name
		{
			get
			{
				return base.Name + "`" + this.TypeArguments.Count;
			}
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
