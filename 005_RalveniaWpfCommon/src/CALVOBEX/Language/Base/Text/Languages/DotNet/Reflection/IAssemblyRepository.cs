namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection
{
	/// <summary>Provides binary assemblies to project assemblies, caching their reflection data.</summary>
	public interface IAssemblyRepository
	{
	}
}
