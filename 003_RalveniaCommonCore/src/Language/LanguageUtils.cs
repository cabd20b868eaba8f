using System.Linq;
using System.Reflection;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Core.Language
{
    public static class LanguageUtils
    {
        /// <summary>
        /// Loads a language file embedded in the assembly as "resourceNamespace.fileName" (or, when
        /// no resource has that exact name, the one under resourceNamespace ending in ".fileName").
        /// When the assembly also holds the file for the current language (for example
        /// "DefaultLanguageKeys-de.xml"), that one is loaded after it, so its texts win. Returns
        /// whether the base file was found.
        /// </summary>
        public static bool LoadEmbeddedLanguageFile(ILanguageService languageService, Assembly assembly, string resourceNamespace, string fileName)
        {
            bool found = LoadResource(languageService, assembly, resourceNamespace, fileName);
            if (found)
            {
                LoadResource(languageService, assembly, resourceNamespace, languageService.GetCurrentLanguageFile(fileName));
            }

            return found;
        }

        private static bool LoadResource(ILanguageService languageService, Assembly assembly, string resourceNamespace, string fileName)
        {
            string[] names = assembly.GetManifestResourceNames();
            string resourceName = resourceNamespace + "." + fileName;
            if (!names.Contains(resourceName))
            {
                resourceName = names.FirstOrDefault(n => n.StartsWith(resourceNamespace + ".") && n.EndsWith("." + fileName));
                if (resourceName == null)
                {
                    return false;
                }
            }

            // The language service reads files, so the resource is copied to a temporary file.
            string tempFile = ResourceUtils.ExtractResource(assembly, resourceName);
            try
            {
                languageService.LoadLanguageFile(resourceName, tempFile);
            }
            finally
            {
                FileUtils.DeleteFile(tempFile);
            }

            return true;
        }
    }
}
