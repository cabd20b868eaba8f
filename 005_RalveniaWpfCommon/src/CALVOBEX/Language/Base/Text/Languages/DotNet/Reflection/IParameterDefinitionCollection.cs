using System.Collections.Generic;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection
{
	/// <summary>A collection of <see cref="IParameterDefinition"/> objects.</summary>
	public interface IParameterDefinitionCollection : IList<IParameterDefinition>
	{
		/// <summary>Returns the item with the specified name, comparing names case-sensitively or not.</summary>
		IParameterDefinition this[string name, bool caseSensitive] { get; }
	}
}
