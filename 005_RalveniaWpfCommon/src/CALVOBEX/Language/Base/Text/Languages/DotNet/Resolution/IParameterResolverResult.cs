using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Resolution
{
	/// <summary>
	/// Represents a parameter resolver result.
	/// </summary>
	public interface IParameterResolverResult : IResolverResult
	{
		/// <summary>
		/// Gets the parameter.
		/// </summary>
		IParameterDefinition Parameter { get; }
	}
}
