namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
	/// <summary>Specifies the direction of a query ordering.</summary>
	public enum OrderingDirection
	{
		Ascending, Descending,
	}
}
