/*
 * Exposes System.IO file operations through IFileInfoHelper, each member a direct call with no
 * state: timestamps, attributes, existence, copy, open, size and name.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity
{
    using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
    using System;
    using System.IO;
    using System.Runtime.CompilerServices;

    public class FileInfoHelper : IFileInfoHelper
    {
        public DateTime GetCreationTimeUtc(string path) => File.GetCreationTimeUtc(path);

        public void SetCreationTimeUtc(string path, DateTime creationTimeUtc) => File.SetCreationTimeUtc(path, creationTimeUtc);

        public DateTime GetLastWriteTimeUtc(string path) => File.GetLastWriteTimeUtc(path);

        public void SetLastWriteTimeUtc(string path, DateTime lastWriteTimeUtc) => File.SetLastWriteTimeUtc(path, lastWriteTimeUtc);

        /// <summary>
        /// Writes the attributes only when ReadOnly is set, and clears just that flag so Hidden,
        /// System and the other flags stay as they were.
        /// </summary>
        public void ResetReadOnlyAttribute(string fileName)
        {
            var currentFileAttributes = File.GetAttributes(fileName);

            if ((currentFileAttributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            {
                var newFileAttributes = currentFileAttributes & ~FileAttributes.ReadOnly;
                File.SetAttributes(fileName, newFileAttributes);
            }
        }

        /// <summary>
        /// ORs ReadOnly into the current flags and keeps the rest; the attributes are written even
        /// when the flag is already set.
        /// </summary>
        public void SetReadOnlyAttribute(string fileName)
        {
            var currentFileAttributes = File.GetAttributes(fileName);
            File.SetAttributes(fileName, currentFileAttributes | FileAttributes.ReadOnly);
        }

        public bool Exists(string path) => File.Exists(path);

        public void Copy(string sourceFileName, string destFileName, bool overwrite) => File.Copy(sourceFileName, destFileName, overwrite);

        public FileStream Open(string path, FileMode mode, FileAccess access, FileShare share) => File.Open(path, mode, access, share);

        /// <summary>
        /// FileInfo.Length gives the size in bytes and throws for a missing file or a directory
        /// path.
        /// </summary>
        public long GetFileSize(string filePath) => new FileInfo(filePath).Length;

        /// <summary>
        /// Ticks are 100-nanosecond units, which gives a plain long for comparing write times.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public long GetLastWriteTimeTicksUtc(string fileName) => File.GetLastWriteTimeUtc(fileName).Ticks;

        public string GetFileName(string fileFullPath) => Path.GetFileName(fileFullPath);
    }
}
