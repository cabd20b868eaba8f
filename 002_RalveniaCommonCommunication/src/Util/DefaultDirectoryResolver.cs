using System;
using System.IO;

namespace Ralvenia.Common.Communication.Util
{
    /// <summary>
    /// Finds a folder shipped with the program: a relative folder is looked up under the
    /// program's base directory. The folder is not temporary, so callers never delete it.
    /// </summary>
    public class DefaultDirectoryResolver : IDirectoryResolver
    {
        public bool IsTemporary => false;

        public string Locate(string folder)
        {
            return Path.IsPathRooted(folder) ? folder : Path.Combine(AppContext.BaseDirectory, folder);
        }
    }
}
