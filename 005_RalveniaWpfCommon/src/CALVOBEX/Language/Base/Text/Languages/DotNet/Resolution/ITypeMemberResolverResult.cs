using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Resolution
{
	/// <summary>
	/// Represents a type member resolver result.
	/// </summary>
	public interface ITypeMemberResolverResult : IResolverResult
	{
		/// <summary>
		/// Gets the member.
		/// </summary>
		ITypeMemberDefinition Member { get; }
	}
}
