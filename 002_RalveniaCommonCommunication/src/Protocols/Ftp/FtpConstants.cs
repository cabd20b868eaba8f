/*
 * Holds default FTP credentials and entry type strings as compile-time constants, so referencing
 * assemblies embed the values at build time.
 */
using System;

namespace Ralvenia.Common.Communication.Protocols.Ftp
{
    public static class FtpConstants
    {
        public const String DefaultUserName = "ftpuser";
        public const String DefaultPassword = "<password>";

        public const String FileEntry = "rwfile";
        public const String DirectoryEntry = "dir";
    }
}
