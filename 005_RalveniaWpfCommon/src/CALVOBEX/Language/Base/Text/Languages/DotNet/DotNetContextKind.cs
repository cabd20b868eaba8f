namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet
{
	/// <summary>Specifies which items a .NET context allows in its results.</summary>
	public enum DotNetContextKind
	{
		Self, SelfAndSiblings, NullConditionalSelfAndSiblings, ContainingInvocation,
	}
}
