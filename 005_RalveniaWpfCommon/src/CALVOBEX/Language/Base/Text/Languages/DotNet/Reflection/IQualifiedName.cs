using System.Collections.Generic;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection
{
	/// <summary>A qualified name in the reflection model, such as <c>System.Collections.Generic.List(Of T)</c>.</summary>
	public interface IQualifiedName
	{
		/// <summary>Gets the namespace alias that qualifies the name, if any.</summary>
		string Alias { get; }
		/// <summary>Gets the ranks of the array specifiers that follow the name, outermost first.</summary>
		IList<int> ArrayRankSpecifiers { get; }
		/// <summary>Gets the tuple element name given to the type, if any.</summary>
		string ElementName { get; }
		bool HasArrayRankSpecifiers { get; }
		bool HasIdentifiers { get; }
		IList<ISimpleName> Identifiers { get; }
		/// <summary>Gets whether the name is qualified from the global namespace.</summary>
		bool IsGlobal { get; }
		/// <summary>Gets the number of pointer levels that follow the name.</summary>
		int PointerLevel { get; }
	}
}
