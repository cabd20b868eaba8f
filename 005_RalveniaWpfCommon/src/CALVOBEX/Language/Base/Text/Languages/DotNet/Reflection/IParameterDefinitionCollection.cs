using System.Collections.Generic;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection
{
	/// <summary>A collection of <see cref="IParameterDefinition"/> objects.</summary>
	public interface IParameterDefinitionCollection : IList<IParameterDefinition> { }
}
