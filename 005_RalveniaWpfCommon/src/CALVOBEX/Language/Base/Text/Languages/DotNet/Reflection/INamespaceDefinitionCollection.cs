using System.Collections.Generic;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection
{
	/// <summary>A collection of <see cref="INamespaceDefinition"/> objects.</summary>
	public interface INamespaceDefinitionCollection : IList<INamespaceDefinition>
	{
		/// <summary>Returns the item with the specified name, comparing names case-sensitively or not.</summary>
		INamespaceDefinition this[string name, bool caseSensitive] { get; }
	}
}
