using System;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
	/// <summary>Specifies the modifiers of a parameter or argument.</summary>
	[Flags]
	public enum ParameterModifiers
	{
		None = 0,
		ByReference = 0x1,
		Output = 0x2,
		Optional = 0x4,
		ParameterArray = 0x8,
	}
}
