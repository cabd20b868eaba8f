using System.Collections.Generic;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection
{
	/// <summary>One identifier of a qualified name, with its type arguments.</summary>
	public interface ISimpleName
	{
		bool HasTypeArguments { get; }
		string Text { get; }
		IList<IQualifiedName> TypeArguments { get; }
		/// <summary>Returns a copy of the simple name.</summary>
		ISimpleName Clone();
	}
}
