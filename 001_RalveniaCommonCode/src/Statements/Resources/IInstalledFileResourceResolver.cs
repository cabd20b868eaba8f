/*
 * Reads a resource's bytes from a default name, also returning the resolved resource name.
 */
namespace Ralvenia.Common.Code.Statements.Resources
{
	public interface IInstalledFileResourceResolver
	{
		void ReadResource(string defaultResourceName, out byte[] contents, out string resourceName);
	}
}
