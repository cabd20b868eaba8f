namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Resolution
{
	/// <summary>
	/// Represents a type resolver result.
	/// </summary>
	public interface ITypeResolverResult : IResolverResult
	{
		/// <summary>
		/// Gets a value indicating if the type references a base type reference, such as "base" or "global". 
		/// </summary>
		bool TypeIsBaseTypeReference { get; }
	}
}
