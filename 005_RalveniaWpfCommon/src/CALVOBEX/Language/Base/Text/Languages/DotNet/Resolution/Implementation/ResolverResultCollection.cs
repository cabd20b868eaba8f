using System.Collections.Generic;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Resolution.Implementation
{
	/// <summary>
	/// A default implementation of <see cref="IResolverResultCollection"/>.
	/// </summary>
	internal class ResolverResultCollection : List<IResolverResult>, IResolverResultCollection
	{
		// This is just like System.Collections.Generic.List<IResolverResult> but implements IResolverResultCollection
	}
}
