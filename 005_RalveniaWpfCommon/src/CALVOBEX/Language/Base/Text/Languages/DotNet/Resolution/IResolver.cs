namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Resolution
{
	/// <summary>
	/// Represents an object that can resolve the types for a DOM expression.
	/// </summary>
	public interface IResolver
	{
		/// <summary>
		/// Resolves the types for the specified expression.
		/// </summary>
		/// <param name="request">The request.</param>
		/// <returns>A set of <see cref="IResolverResultCollection"/> references.</returns>
		IResolverResultSet Resolve(IResolverRequest request);
	}
}
