using System.Collections.Generic;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection
{
	/// <summary>A collection of <see cref="ISourceFileLocation"/> objects.</summary>
	public interface ISourceFileLocationCollection : IList<ISourceFileLocation>
	{
		/// <summary>Returns whether a location of the collection encloses the specified location.</summary>
		bool Encloses(ISourceFileLocation location);
	}
}
