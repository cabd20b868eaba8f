using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Resolution
{
	/// <summary>
	/// Represents a DOM expression resolver request.
	/// </summary>
	public interface IResolverRequest
	{
		/// <summary>
		/// Gets the context.
		/// </summary>
		IDotNetContext Context { get; }
		
		/// <summary>
		/// Gets the expression.
		/// </summary>
		Expression Expression { get; }
	}
}
