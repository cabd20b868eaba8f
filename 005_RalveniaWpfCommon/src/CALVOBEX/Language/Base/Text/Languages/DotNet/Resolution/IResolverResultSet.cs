namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Resolution
{
	/// <summary>
	/// Represents a resolver result set.
	/// </summary>
	public interface IResolverResultSet
	{
		/// <summary>
		/// Gets the results.
		/// </summary>
		IResolverResultCollection Results { get; }
	}
}
