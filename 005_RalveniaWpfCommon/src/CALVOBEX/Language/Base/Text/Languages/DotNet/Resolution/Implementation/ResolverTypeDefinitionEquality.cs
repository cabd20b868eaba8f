namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Resolution.Implementation
{
	/// <summary>
	/// Represents a type definition equality.
	/// </summary>
	internal enum ResolverTypeDefinitionEquality
	{
		/// <summary>
		/// Different.
		/// </summary>
		Different,

		/// <summary>
		/// Generic and close.
		/// </summary>
		GenericClose,
		
		/// <summary>
		/// Generic and covariant.
		/// </summary>
		GenericCovariant,

		/// <summary>
		/// Same.
		/// </summary>
		Same
	}
}
