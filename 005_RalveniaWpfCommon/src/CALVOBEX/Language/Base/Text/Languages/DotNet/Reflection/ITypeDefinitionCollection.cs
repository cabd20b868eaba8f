using System.Collections.Generic;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection
{
	/// <summary>A collection of <see cref="ITypeDefinition"/> objects.</summary>
	public interface ITypeDefinitionCollection : IList<ITypeDefinition> { }
}
