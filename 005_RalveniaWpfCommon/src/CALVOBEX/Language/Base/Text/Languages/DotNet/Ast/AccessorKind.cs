namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast
{
	/// <summary>Specifies the kind of an accessor.</summary>
	public enum AccessorKind
	{
		Get,
		Set,
		Add,
		Remove,
		Raise,
	}
}
