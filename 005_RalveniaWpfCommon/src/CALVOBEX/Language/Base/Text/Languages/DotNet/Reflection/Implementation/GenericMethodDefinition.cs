namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation
{
	/// <summary>
	/// Represents a generic definition on a <see cref="MethodDefinition"/> or imported method.
	/// </summary>
	internal class GenericMethodDefinition : MethodDefinition
	{
		#region Internal Fields

		/// <summary>
		/// Set directly by code in this assembly. It may stay null for a method with no type
		/// parameters.
		/// </summary>
		internal TypeParameterCollection typeParameters;

		#endregion

		#region ITypeDefinition Implementation

		/// <summary>
		/// Gets a <see cref="ITypeParameterCollection"/> containing the type parameters for this member, if it represents a
		/// generic.
		/// </summary>
		/// <value>A <see cref="ITypeParameterCollection"/> that contains the <see cref="ITypeParameter"/> for type
		/// parameters contained on this member.  If this type does not represent a generic, an empty
		/// <see cref="ITypeParameterCollection"/> will be returned.</value>
		public override ITypeParameterCollection TypeParameters
		{
			// Never returns null, so callers can read Count without a check.
			get { return (typeParameters != null ? typeParameters : TypeParameterCollection.Empty); }
		}

		#endregion
	}
}
