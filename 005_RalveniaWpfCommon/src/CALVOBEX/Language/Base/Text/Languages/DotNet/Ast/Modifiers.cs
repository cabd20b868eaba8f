using System;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast
{
	/// <summary>Specifies the modifiers of a declaration; the access bits are masked by <see cref="AccessMask"/>.</summary>
	[Flags]
	public enum Modifiers
	{
		None = 0,
		Public = 0x1,
		Private = 0x2,
		Family = 0x4,
		Assembly = 0x8,
		FamilyOrAssembly = Family | Assembly,
		AccessMask = Public | Private | Family | Assembly,
		Static = 0x10,
		ReadOnly = 0x20,
		Async = 0x40,
		External = 0x80,
	}
}
