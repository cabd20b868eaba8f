using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Resolution;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet
{
	/// <summary>Decides which resolver results a .NET context location allows, for example in completion lists.</summary>
	public interface IDotNetContextLocation
	{
		/// <summary>Returns whether the specified result is allowed at this location.</summary>
		bool IsAllowed(IResolverResult result);
	}
}
