namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast
{
	/// <summary>A type member declaration that has a name.</summary>
	public interface INamedTypeMember
	{
	}
}
