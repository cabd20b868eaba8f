namespace Ralvenia.Common.Code.Statements.Resources
{
	/// <summary>
	/// Whether a resource is included in the module or in the project; the other members name the
	/// kinds of custom resource file (project reference text, resource file, golden package or
	/// library, description, program).
	/// </summary>
	public enum ResourceMode
	{
		ModuleInclude,
		ProjectInclude,
		ProjectReference,
		ResourceFile,
		GoldenPackage,
		GoldenLibrary,
		Description,
		Program
	}
}
