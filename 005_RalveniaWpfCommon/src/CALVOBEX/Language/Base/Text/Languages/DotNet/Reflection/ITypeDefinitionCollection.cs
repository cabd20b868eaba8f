using System.Collections.Generic;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection
{
	/// <summary>A collection of <see cref="ITypeDefinition"/> objects.</summary>
	public interface ITypeDefinitionCollection : IList<ITypeDefinition>
	{
		/// <summary>Returns the item with the specified name, comparing names case-sensitively or not.</summary>
		ITypeDefinition this[string name, bool caseSensitive] { get; }
	}
}
