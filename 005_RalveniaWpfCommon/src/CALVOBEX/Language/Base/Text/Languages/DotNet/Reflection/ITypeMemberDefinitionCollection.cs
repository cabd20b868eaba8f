using System.Collections.Generic;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection
{
	/// <summary>A collection of <see cref="ITypeMemberDefinition"/> objects.</summary>
	public interface ITypeMemberDefinitionCollection : IList<ITypeMemberDefinition>
	{
		/// <summary>Returns the members with the specified name (overloads), comparing names case-sensitively or not.</summary>
		IEnumerable<ITypeMemberDefinition> this[string name, bool caseSensitive] { get; }
	}
}
