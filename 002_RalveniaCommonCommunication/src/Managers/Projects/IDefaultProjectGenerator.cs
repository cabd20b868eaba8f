/*
 * Declares generation of default project files from a name and directory or per file type, plus
 * generation of a default resource file.
 */
namespace Ralvenia.Common.Communication.Managers.Projects
{
    public interface IDefaultProjectGenerator
    {
        void GenerateProjectFiles(string projectName, string directory);
        string[] GenerateDefaultProjectFiles(GplFileType kind, GplProject project, string fileName);
        string GenerateDefaultResourceFile();
    }
}
