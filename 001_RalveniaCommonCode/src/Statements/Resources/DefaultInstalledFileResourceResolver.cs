/*
 * Reads an installed resource file from the entry assembly's folder, or from the current directory
 * when there is no entry assembly. If a file with the same name but a .gpp extension exists, that
 * file is read instead, and the name of the file actually read is returned.
 */
using Ralvenia.Common.Core.Util;
using System.IO;
using System.Reflection;

namespace Ralvenia.Common.Code.Statements.Resources
{
    public class DefaultInstalledFileResourceResolver : IInstalledFileResourceResolver
    {
        public void ReadResource(string defaultResourceName, out byte[] contents, out string resourceName)
        {
            var file = Path.Combine(GetResourcePath(), defaultResourceName);
            // For "pick.txt" the resolver first looks for "pick.gpp" in the same folder.
            var gppFile = Path.ChangeExtension(file, ".gpp");
            if (File.Exists(gppFile))
            {
                contents = File.ReadAllBytes(gppFile);
                resourceName = Path.GetFileName(gppFile);
                return;
            }
            contents = File.ReadAllBytes(file);
            resourceName = Path.GetFileName(file);
        }

        private string GetResourcePath()
        {
            var assembly = Assembly.GetEntryAssembly();
            return (assembly != null) ?
                FileUtils.GetAssemblyDirectory(assembly) :
                Directory.GetCurrentDirectory();
        }
    }
}
