using System.Collections.Generic;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection
{
	/// <summary>A collection of <see cref="ITypeParameter"/> objects.</summary>
	public interface ITypeParameterCollection : IList<ITypeParameter>
	{
		/// <summary>Returns the item with the specified name, comparing names case-sensitively or not.</summary>
		ITypeParameter this[string name, bool caseSensitive] { get; }
	}
}
