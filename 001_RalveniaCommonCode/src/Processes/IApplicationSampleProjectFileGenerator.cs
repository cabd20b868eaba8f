/*
 * Generates a sample project file of a given type, returning destination file names through an out
 * array.
 */
using Ralvenia.Common.Communication.Managers.Projects;

namespace Ralvenia.Common.Code.Processes
{
	public interface IApplicationSampleProjectFileGenerator
	{
		void GenerateFile(string fileName, GplFileType type, out string[] destinationFiles);
	}
}
