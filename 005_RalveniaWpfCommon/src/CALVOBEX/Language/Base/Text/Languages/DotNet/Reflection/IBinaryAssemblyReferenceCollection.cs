using System.Collections.Generic;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection
{
	/// <summary>A collection of the assembly names that a binary assembly references.</summary>
	public interface IBinaryAssemblyReferenceCollection : IList<IAssemblyReference> { }
}
