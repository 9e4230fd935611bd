/*
 * Declares operations on single files by path. It covers UTC creation and last-write times, with
 * last-write also as ticks, setting and resetting the read-only attribute, existence, copy,
 * opening as a FileStream, size, and the file name from a full path.
 */
using System;
using System.IO;

namespace ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity
{
    public interface IFileInfoHelper
    {
        DateTime GetCreationTimeUtc(string path);

        void SetCreationTimeUtc(string path, DateTime creationTimeUtc);

        DateTime GetLastWriteTimeUtc(string path);

        void SetLastWriteTimeUtc(string path, DateTime lastWriteTimeUtc);

        void ResetReadOnlyAttribute(string fileName);

        void SetReadOnlyAttribute(string fileName);

        bool Exists(string path);

        void Copy(string sourceFileName, string destFileName, bool overwrite);

        /// <summary>
        /// Takes the System.IO FileMode, FileAccess and FileShare enums directly, so sharing with
        /// other open handles is the caller's choice.
        /// </summary>
        FileStream Open(string path, FileMode mode, FileAccess access, FileShare share);

        long GetFileSize(string filePath);

        long GetLastWriteTimeTicksUtc(string fileName);

        string GetFileName(string fileFullPath);
    }
}
