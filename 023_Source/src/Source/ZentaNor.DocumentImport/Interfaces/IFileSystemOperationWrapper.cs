/*
 * Puts path parsing, file metadata, stream opening, existence checks and directory listing behind
 * one interface, so callers depend on it instead of static file-system calls.
 */
using System.Collections.Generic;
using System.IO;

namespace ZentaNor.DocumentImport.Interfaces
{
    internal interface IFileSystemOperationWrapper
    {
        string GetFileName(string path);

        string GetFileNameWithoutExtension(string path);

        string GetExtension(string path);

        FileInfo GetFileInfo(string path);

        void CreateDirectoryIfNotExists(string directoryPath);

        /// <summary>
        /// SearchOption chooses between listing only the top directory and listing every
        /// subdirectory.
        /// </summary>
        IEnumerable<string> GetDirectories(string path, string searchPattern, SearchOption searchOption);

        IEnumerable<string> GetDirectoryFiles(string path, string searchPattern, SearchOption searchOption);

        string GetFileExtensionWithoutDot(string fileName);

        Stream OpenRead(string path);

        long GetFileLength(string path);

        bool IsFileExist(string path);
    }
}
