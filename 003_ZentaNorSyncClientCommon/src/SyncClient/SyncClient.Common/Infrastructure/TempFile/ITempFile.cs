/*
 * A disposable temporary file that exposes an original path and its own full path, and opens as a
 * Stream with the requested access.
 */
using System;
using System.IO;

namespace ZentaNor.SyncClient.Common.Infrastructure.TempFile
{
    public interface ITempFile : IDisposable
    {
        string OriginalFilePath { get; }
        string FullPath { get; }
        Stream Open(FileAccess fileAccess);
    }
}
