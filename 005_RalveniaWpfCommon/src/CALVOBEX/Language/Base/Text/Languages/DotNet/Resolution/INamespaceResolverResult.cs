using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Resolution
{
	/// <summary>
	/// Represents a namespace resolver result.
	/// </summary>
	public interface INamespaceResolverResult : IResolverResult
	{
		/// <summary>
		/// Gets the collection of definitions.
		/// </summary>
		INamespaceDefinitionCollection Definitions { get; }
		
		/// <summary>
		/// Gets the external alias.
		/// </summary>
		string ExternalAlias { get; }

		/// <summary>
		/// Gets the full name with external alias prefix.
		/// </summary>
		string FullName { get; }
	}
}
