/*
 * Declares the resolution of a folder name to a location, flagged as temporary or not.
 */
namespace Ralvenia.Common.Communication.Util
{
    public interface IDirectoryResolver
    {
        bool IsTemporary { get; }

        string Locate(string folder);
    }
}
