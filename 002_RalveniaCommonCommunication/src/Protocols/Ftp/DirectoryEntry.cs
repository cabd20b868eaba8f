/*
 * Describes one entry of a remote FTP listing. IsDirectory and IsFile are derived from EntryType,
 * which starts as "unknown", so both read false until a listing sets it.
 */
using System;
namespace Ralvenia.Common.Communication.Protocols.Ftp
{
    public class DirectoryEntry
    {
        public string EntryName { get; set; }
        public DateTime ModifiedTime { get; set; }
        public bool IsDirectory { get { return EntryType == "dir"; } }
        public bool IsFile { get { return EntryType == "rwfile"; } }
        public int EntrySize { get; set; }
        public int EntryAttrib { get; set; }
        public string EntryType { get; set; } = "unknown";
        public DirectoryEntry()
        {
        }
    }
}
