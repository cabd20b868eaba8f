namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
	/// <summary>Represents a query operator of a query expression.</summary>
	public abstract class QueryOperator : ActiproSoftware.Text.Parsing.Implementation.AstNodeBase
	{
	}
}
