namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection
{
	/// <summary>Provides the base requirements for a reference to an assembly.</summary>
	public interface IAssemblyReference
	{
		IAssemblyName AssemblyName { get; }
	}
}
