/*
 * Exposes file and directory operations through the IFileSystem interface by forwarding each call
 * directly to the static System.IO File, FileInfo and Directory APIs, so callers can substitute
 * another implementation for the real disk.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using ZentaNor.LDService.SyncService.Infrastructure.Interfaces;

namespace ZentaNor.LDService.SyncService.Infrastructure
{
    public class FileSystem : IFileSystem
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void DeleteFile(string path) => File.Delete(path);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool Exists(string path) => File.Exists(path);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Move(string sourceFileName, string destFileName) => File.Move(sourceFileName, destFileName);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public FileStream CreateNew(string path) => new FileStream(path, FileMode.CreateNew, FileAccess.Write, FileShare.None);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public DateTime GetLastWriteTimeUtc(string path) => File.GetLastWriteTimeUtc(path);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public long GetLength(string fileName) => new FileInfo(fileName).Length;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public DirectoryInfo CreateDirectory(string path) => Directory.CreateDirectory(path);
    }
}
