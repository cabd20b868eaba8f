using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Ralvenia.Common.Core.Util
{
    /// <summary>
    /// File helpers. Deleting something that is not there is not an error, and writing creates the
    /// missing folders first.
    /// </summary>
    public static class FileUtils
    {
        public static string GetTempFolderPath()
        {
            return Path.GetTempPath();
        }

        /// <summary>
        /// A new, empty folder under the temporary folder.
        /// </summary>
        public static string CreateTempFolder()
        {
            string folder = Path.Combine(GetTempFolderPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// A path for a new file with the given extension (".pvs" or "pvs") in the temporary
        /// folder. The file itself is not created.
        /// </summary>
        public static string GetTempFile(string extension)
        {
            return Path.Combine(GetTempFolderPath(), Path.ChangeExtension(Guid.NewGuid().ToString("N"), extension));
        }

        public static string GetAssemblyDirectory(Assembly assembly)
        {
            return Path.GetDirectoryName(assembly.Location);
        }

        public static void DeleteFile(string file)
        {
            if (File.Exists(file))
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// Deletes the folder with everything in it.
        /// </summary>
        public static void DeleteDirectory(string folder)
        {
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        public static void WriteAllText(string file, string text)
        {
            CreateParentFolder(file);
            File.WriteAllText(file, text);
        }

        public static void WriteAllBytes(string file, byte[] data)
        {
            CreateParentFolder(file);
            File.WriteAllBytes(file, data);
        }

        /// <summary>
        /// Copies the files and subfolders of source into destination, creating it as needed.
        /// Existing files are replaced only when overwrite is set; otherwise they cause an
        /// IOException.
        /// </summary>
        public static void CopyFilesRecursively(string source, string destination, bool overwrite)
        {
            Directory.CreateDirectory(destination);
            foreach (string folder in Directory.GetDirectories(source, "*", SearchOption.AllDirectories))
            {
                Directory.CreateDirectory(folder.Replace(source, destination));
            }

            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                File.Copy(file, file.Replace(source, destination), overwrite);
            }
        }

        /// <summary>
        /// Replaces every character that may not appear in a file name with the replacement.
        /// </summary>
        public static string ReplaceIllegalCharacters(this string name, char replacement)
        {
            char[] invalid = Path.GetInvalidFileNameChars();
            return new string(name.Select(c => invalid.Contains(c) ? replacement : c).ToArray());
        }

        /// <summary>
        /// The name with every character not allowed in a file name replaced by '_'.
        /// </summary>
        public static string GetValidFileName(string name)
        {
            return ReplaceIllegalCharacters(name, '_');
        }

        private static void CreateParentFolder(string file)
        {
            string folder = Path.GetDirectoryName(file);
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }
        }
    }
}
