using System.Collections.Generic;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection
{
	/// <summary>A collection of <see cref="INamespaceDefinition"/> objects.</summary>
	public interface INamespaceDefinitionCollection : IList<INamespaceDefinition> { }
}
