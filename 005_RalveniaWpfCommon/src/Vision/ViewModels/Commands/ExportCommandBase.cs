/*
 * Path-matching helpers shared by export commands that filter which files and folders go into an
 * archive. Names are compared in lower case. NormalizeDirectory turns backslashes into forward
 * slashes and adds a trailing slash, so different spellings of the same path compare equal.
 */
using System.IO;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Commands
{

    public abstract class ExportCommandBase: BackgroundCommandBase
    {
        public ExportCommandBase(ILogService logService) : base (logService )
        {
        }

        /// <summary>
        /// Returns false if either path is null or empty. Otherwise, an exact match compares the
        /// lower-cased paths for equality. A non-exact match tests whether folder starts with
        /// folderToCheck: "/cache/finder/bolt/" matches "/Cache/Finder/Bolt/sub".
        /// </summary>
        protected bool DoesFolderMatch(string folderToCheck, string folder, bool exactMatch)
        {
            if (string.IsNullOrEmpty(folderToCheck)) return false;
            if (string.IsNullOrEmpty(folder)) return false;

            if (!exactMatch) { return (folder.ToLower().StartsWith(folderToCheck.ToLower())); }
            return folderToCheck.ToLower() == folder.ToLower();
        }

        /// <summary>
        /// Both sides are normalized before the prefix test. For example, on Windows
        /// "/Cache/Finder/Bolt/x.dat" gives "\Cache\Finder\Bolt", which becomes
        /// "/cache/finder/bolt/" and starts with "/cache/finder/bolt/".
        /// </summary>
        protected bool IsFileInFolder(string folder, string file)
        {
            var fileFolder = Path.GetDirectoryName(file);
            fileFolder = NormalizeDirectory(fileFolder);
            folder = NormalizeDirectory(folder);
            return fileFolder.StartsWith(folder);
        }
        protected bool DoesFileNameBaseMatch(string fileNameMatch, string file)
        {
            //file name has extension of the form .algorithm.extension
            var fileName = Path.GetFileNameWithoutExtension(file);
            // The base name ends at the first dot. "Bolt.template.xml" gives "Bolt.template" and
            // then "Bolt". A dot at index 0 is ignored, so the name is kept whole.
            var indexOfDot = fileName.IndexOf(".");
            if (indexOfDot > 0) { fileName = fileName.Substring(0, indexOfDot); }
            // Both names are normalized only so that case and the added trailing slash match on
            // each side.
            return NormalizeDirectory(fileNameMatch) == NormalizeDirectory(fileName);
        }

        protected string NormalizeDirectory(string directory)
        {
            var normalizedDirectory = directory.Replace("\\", "/").ToLower();
            if (!normalizedDirectory.EndsWith("/")) normalizedDirectory += "/";
            return normalizedDirectory;
        }
    }
}
