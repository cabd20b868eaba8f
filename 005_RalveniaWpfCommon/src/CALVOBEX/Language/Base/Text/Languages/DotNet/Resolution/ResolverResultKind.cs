namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Resolution
{
	/// <summary>
	/// Represents a resolver result kind.
	/// </summary>
	public enum ResolverResultKind
	{
		/// <summary>
		/// A namespace.
		/// </summary>
		Namespace = 0,

		/// <summary>
		/// A type.
		/// </summary>
		Type = 1,
		
		/// <summary>
		/// A type member.
		/// </summary>
		TypeMember = 2,
		
		/// <summary>
		/// A parameter.
		/// </summary>
		Parameter = 3,

		/// <summary>
		/// A variable.
		/// </summary>
		Variable = 4,

		/// <summary>
		/// An external alias directive.
		/// </summary>
		ExternalAliasDirective = 5,

		/// <summary>
		/// Other.
		/// </summary>
		Other = 6,

		Constant = 7,

		EnumerationMember = 8
	}
}
