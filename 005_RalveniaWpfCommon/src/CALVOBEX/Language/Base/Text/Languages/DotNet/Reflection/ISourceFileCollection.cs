using System.Collections.Generic;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection
{
	/// <summary>A collection of <see cref="ISourceFile"/> objects.</summary>
	public interface ISourceFileCollection : IList<ISourceFile> { }
}
