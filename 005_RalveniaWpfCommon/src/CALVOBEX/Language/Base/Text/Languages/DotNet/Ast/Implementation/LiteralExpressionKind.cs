namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
	/// <summary>Specifies the kind of a literal expression.</summary>
	public enum LiteralExpressionKind
	{
		Null, Boolean, Character, String, VerbatimString, InterpolatedString, InterpolatedVerbatimString, DateTime,
		DecimalInteger, HexadecimalInteger, OctalInteger, BinaryInteger, Real,
	}
}
