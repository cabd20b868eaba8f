namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection
{
	/// <summary>A reflection object that can be found at a location in a source file.</summary>
	public interface IReflectionDefinition
	{
	}
}
