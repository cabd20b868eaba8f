using System.IO;
using System.Reflection;

namespace Ralvenia.Common.Core.Util
{
    public static class ResourceUtils
    {
        /// <summary>
        /// Copies the named manifest resource to a new temporary file (with the resource's
        /// extension) and returns its path; the caller deletes it. Throws FileNotFoundException
        /// when the assembly has no such resource.
        /// </summary>
        public static string ExtractResource(Assembly assembly, string resourceName)
        {
            string file = FileUtils.GetTempFile(Path.GetExtension(resourceName));
            using (Stream stream = assembly.GetManifestResourceStream(resourceName))
            {
                if (stream == null)
                {
                    throw new FileNotFoundException("Resource not found: " + resourceName, resourceName);
                }

                using (FileStream output = File.Create(file))
                {
                    stream.CopyTo(output);
                }
            }

            return file;
        }
    }
}
