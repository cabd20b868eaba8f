namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
	/// <summary>Specifies the loop that a continue statement continues.</summary>
	public enum ContinueKind
	{
		Default, Do, For, While,
	}
}
