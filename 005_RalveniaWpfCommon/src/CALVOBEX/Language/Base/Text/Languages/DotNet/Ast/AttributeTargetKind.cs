namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast
{
	/// <summary>Specifies the target of an attribute.</summary>
	public enum AttributeTargetKind
	{
		None,
		Assembly,
		Module,
	}
}
