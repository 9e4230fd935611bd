/*
 * Declares normalization of a repository path and of a full file system path, each returning a
 * string.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity
{
    public interface IPathNormalizer
    {
        string NormalizeNdPath(string ndPath);
        string NormalizeFileSystemPath(string fileSystemFullPath);
    }
}
