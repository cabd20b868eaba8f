namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection
{
	/// <summary>Provides the base requirements for the assembly built from the source files of a project.</summary>
	public interface IProjectAssembly : IAssembly
	{
		IProjectAssemblyReferenceCollection AssemblyReferences { get; }
		Resolution.IResolver Resolver { get; }
		ISourceFileCollection SourceFiles { get; }
	}
}
