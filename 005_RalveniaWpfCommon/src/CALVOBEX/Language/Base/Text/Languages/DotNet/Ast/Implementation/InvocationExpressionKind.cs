namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
	/// <summary>Specifies the kind of an invocation expression.</summary>
	public enum InvocationExpressionKind
	{
		Default, NullConditional,
	}
}
