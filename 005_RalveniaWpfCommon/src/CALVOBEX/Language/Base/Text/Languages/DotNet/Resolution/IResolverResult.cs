using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Resolution
{
	/// <summary>
	/// Represents a resolver result qualifier.
	/// </summary>
	public interface IResolverResult
	{
		/// <summary>
		/// Gets the result kind.
		/// </summary>
		ResolverResultKind Kind { get; }

		/// <summary>
		/// Gets the name.
		/// </summary>
		string Name { get; }

		/// <summary>
		/// Gets the type.
		/// </summary>
		ITypeReference Type { get; }
		
		/// <summary>
		/// Gets a value indicating if the <see cref="Type"/> references an instance.
		/// </summary>
		bool TypeIsInstance { get; }
	}
}
