/*
 * Declares FTP operations on files and folders: listing, uploading from a string or a local file,
 * downloading to a string or a local file, and adding, checking and removing files and folders.
 */
using System;

namespace Ralvenia.Common.Communication.Protocols.Ftp
{
    public interface IFtpClient
    {
        DirectoryEntry[] GetDirectories(String Path);
        void PutFileContents(String filePath, string fileName, String fileData);
        void PutFile(String sourceFile, String filePath, string fileName);
        String GetFileContents(String filePath);
        void GetFile(String filePath, String destinationFile);
        void RemoveFile(String filePath);
        void AddFolder(string folderName);
        bool DoesFolderExist(string folderName);
        void RemoveFolder(string folderName, bool removeFiles = false);
    }
}
