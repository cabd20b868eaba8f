using System.Collections.Generic;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Resolution
{
	/// <summary>A collection of <see cref="IResolverResult"/> objects.</summary>
	public interface IResolverResultCollection : IList<IResolverResult> { }
}
