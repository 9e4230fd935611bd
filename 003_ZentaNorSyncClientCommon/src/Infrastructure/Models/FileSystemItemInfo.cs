/*
 * Immutable snapshot of one file system entry: its name, the full path of its parent folder,
 * whether it is a directory, and its creation, last write and last access times in UTC, all fixed
 * at construction.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.Models
{
  using System;

  public class FileSystemItemInfo
  {
    public FileSystemItemInfo(
      string name,
      string parentFolderFullPath,
      bool isDirectory,
      DateTime creationTimeUtc,
      DateTime lastWriteTimeUtc,
      DateTime lastAccessTimeUtc)
    {
      Name = name;
      ParentFolderFullPath = parentFolderFullPath;
      IsDirectory = isDirectory;
      CreationTimeUtc = creationTimeUtc;
      LastWriteTimeUtc = lastWriteTimeUtc;
      LastAccessTimeUtc = lastAccessTimeUtc;
    }


    public string Name { get; }

    public string ParentFolderFullPath { get; }

    public bool IsDirectory { get; }

    public DateTime CreationTimeUtc { get; }

    public DateTime LastWriteTimeUtc { get; }

    public DateTime LastAccessTimeUtc { get; }
  }
}
