using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.CSharp
{
	/// <summary>The context kinds that only the C# context factory produces, beyond the <see cref="DotNetContextKind"/> values.</summary>
	public static class CSharpContextKinds
	{
		/// <summary>A context inside a C# statement, where an attribute-like call resolves only its target type.</summary>
		public const DotNetContextKind CSharpStatement = (DotNetContextKind)100;
	}
}
