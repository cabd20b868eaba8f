namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation
{
	/// <summary>
	/// Represents a generic definition on a <see cref="TypeDefinition"/> or imported type.
	/// </summary>
	internal class GenericTypeDefinition : TypeDefinition
	{
		#region Internal Fields

		/// <summary>
		/// Set directly by code in this assembly. While it is null, Name gets a suffix of "`0".
		/// </summary>
		internal TypeParameterCollection typeParameters;

		#endregion

		#region ITypeDefinition Implementation

		/// <summary>
		/// Gets the display name of the member.  This does not include the name of the declaring type or namespace.
		/// </summary>
		/// <value>A <see cref="string"/> containing the name of this member without any qualifiers.  If this member has
		/// no name or is not named, this property will return <see langword="null"/>.</value>
		/// <seealso cref="FullName"/>
		public override string Name
		{
			// Adds the arity in CLR metadata form. For example "Dictionary" with two type
			// parameters becomes "Dictionary`2". If base.Name is null, the result is just "`N",
			// never null.
			get { return base.Name + '`' + TypeParameters.Count.ToString(); }
		}

		/// <summary>
		/// Gets a <see cref="ITypeParameterCollection"/> containing the type parameters for this member, if it represents a
		/// generic.
		/// </summary>
		/// <value>A <see cref="ITypeParameterCollection"/> that contains the <see cref="ITypeParameter"/> for type
		/// parameters contained on this member.  If this type does not represent a generic, an empty
		/// <see cref="ITypeParameterCollection"/> will be returned.</value>
		public override ITypeParameterCollection TypeParameters
		{
			// Never returns null. Name depends on this for its Count.
			get { return (typeParameters != null ? typeParameters : TypeParameterCollection.Empty); }
		}

		#endregion
	}
}
