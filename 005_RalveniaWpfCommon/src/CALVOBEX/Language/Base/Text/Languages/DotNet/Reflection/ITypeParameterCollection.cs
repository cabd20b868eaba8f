using System.Collections.Generic;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection
{
	/// <summary>A collection of <see cref="ITypeParameter"/> objects.</summary>
	public interface ITypeParameterCollection : IList<ITypeParameter> { }
}
