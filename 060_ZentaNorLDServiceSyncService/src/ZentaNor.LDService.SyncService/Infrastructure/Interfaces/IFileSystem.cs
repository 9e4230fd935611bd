/*
 * Puts file and directory operations behind an interface, so code that creates, moves, measures or
 * deletes files can be given another implementation.
 */
using System;
using System.IO;

namespace ZentaNor.LDService.SyncService.Infrastructure.Interfaces
{
    public interface IFileSystem
    {
        void DeleteFile(string path);

        bool Exists(string path);

        void Move(string sourceFileName, string destFileName);

        FileStream CreateNew(string path);

        DateTime GetLastWriteTimeUtc(string path);

        long GetLength(string fileName);

        DirectoryInfo CreateDirectory(string path);
    }
}
