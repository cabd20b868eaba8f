namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
	/// <summary>Specifies the variance of a type parameter.</summary>
	public enum VarianceAnnotation
	{
		None, Covariant, Contravariant,
	}
}
