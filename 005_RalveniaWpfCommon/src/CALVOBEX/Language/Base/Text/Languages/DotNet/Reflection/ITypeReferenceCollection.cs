using System.Collections.Generic;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection
{
	/// <summary>A collection of <see cref="ITypeReference"/> objects.</summary>
	public interface ITypeReferenceCollection : IList<ITypeReference>
	{
		/// <summary>Returns the item with the specified name, comparing names case-sensitively or not.</summary>
		ITypeReference this[string name, bool caseSensitive] { get; }
	}
}
