/*
 * Declares a registry of file system operations. Each Register method takes a path and returns a
 * string identifier that UnregisterFileSystemOperation later accepts. Removal by relative path and
 * FileSystemChangeType returns a bool, and expired entries are dropped only when
 * RemoveExpiredRegisteredFileSystemOperations is called.
 */
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.FileSystemListener.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity
{
    public interface INdSyncRegisteredFileSystemOperationsManager
    {
        void RemoveExpiredRegisteredFileSystemOperations();
        string RegisterItemCreationOperation(string itemFullPath);
        string RegisterFileUpdateOperation(string fileFullPath);
        string RegisterItemRenameOperation(string renamedItemFullPath);
        string RegisterItemRemoveOperation(string itemFullPath);
        bool RemoveRegisteredFileSystemOperation(string itemRelativePath, FileSystemChangeType operationType);
        void UnregisterFileSystemOperation(string fileSystemOperationId);
        void UnregisterAllFileSystemOperations();
    }
}
