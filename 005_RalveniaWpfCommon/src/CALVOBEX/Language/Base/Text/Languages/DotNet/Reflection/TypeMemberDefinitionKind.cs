namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection
{
	/// <summary>
	/// Represents the kind for a type member definition.
	/// </summary>
	public enum TypeMemberDefinitionKind
	{
		/// <summary>
		/// Unknown.
		/// </summary>
		Unknown,

		/// <summary>
		/// A constructor.
		/// </summary>
		Constructor,
		
		/// <summary>
		/// An event.
		/// </summary>
		Event,

		/// <summary>
		/// A field.
		/// </summary>
		Field,
		
		/// <summary>
		/// A method.
		/// </summary>
		Method,

		/// <summary>
		/// An operator.
		/// </summary>
		Operator,

		/// <summary>
		/// A property.
		/// </summary>
		Property
	}
}
