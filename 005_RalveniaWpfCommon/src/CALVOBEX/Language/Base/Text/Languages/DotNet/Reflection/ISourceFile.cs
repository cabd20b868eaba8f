namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection
{
	/// <summary>A source file whose declarations are merged into a project assembly.</summary>
	public interface ISourceFile
	{
	}
}
