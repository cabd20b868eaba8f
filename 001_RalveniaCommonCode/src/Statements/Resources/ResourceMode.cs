namespace Ralvenia.Common.Code.Statements.Resources
{
	/// <summary>
	/// Whether a resource is included in the module or in the project.
	/// </summary>
	public enum ResourceMode
	{
		ModuleInclude,
		ProjectInclude
	}
}
