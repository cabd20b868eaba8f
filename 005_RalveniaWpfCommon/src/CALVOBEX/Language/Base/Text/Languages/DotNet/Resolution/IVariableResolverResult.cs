using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Resolution
{
	/// <summary>
	/// Represents a variable resolver result.
	/// </summary>
	public interface IVariableResolverResult : IResolverResult
	{
		/// <summary>
		/// Gets the variable.
		/// </summary>
		IVariableDefinition Variable { get; }
	}
}
