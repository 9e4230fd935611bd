/*
 * Keeps a short-lived registry of file system operations the sync client performs itself, so that
 * a later change event for the same item and change type can be recognised as one of these
 * operations. The Register methods turn a full path into a root-relative path with the path
 * helper, store an operation stamped with two deadlines, and return its Id.
 * RemoveRegisteredFileSystemOperation matches incoming events by relative path and type. It
 * removes the entry according to the change type and the duplicate-action window. All methods
 * share one concurrent dictionary, and expired entries stay in it until
 * RemoveExpiredRegisteredFileSystemOperations or an unregister call drops them.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JetBrains.Annotations;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.FileSystemListener.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity
{
    public class NdSyncRegisteredFileSystemOperationsManager : INdSyncRegisteredFileSystemOperationsManager
    {
        /// <summary>
        /// Seconds after registration during which an operation can still be matched by
        /// GetRegisteredFileSystemOperation; after that it is ignored and only waits to be purged.
        /// </summary>
        private const int RegisteredFileSystemOperationExpirationInterval = 3;
        /// <summary>
        /// Seconds after registration during which a matched non-modify operation is kept, so
        /// repeated events for the same change still match it.
        /// </summary>
        private const int WaitingTimeIntervalForPossibleDuplicateAction = 1;

        private readonly IPathHelper pathHelper;

        /// <summary>
        /// Keyed by each operation's Id, so lookups by path and type scan all values rather than
        /// using the key.
        /// </summary>
        private readonly ConcurrentDictionary<string, FileSystemOperation> registeredFileSystemOperations;

        public NdSyncRegisteredFileSystemOperationsManager(IPathHelper pathHelper)
        {
            this.pathHelper = pathHelper;
            registeredFileSystemOperations = new ConcurrentDictionary<string, FileSystemOperation>();

        }

        /// <summary>
        /// Each Register method returns the new operation's Id, which a caller can pass to
        /// UnregisterFileSystemOperation to drop the entry before it expires.
        /// </summary>
        public string RegisterItemCreationOperation(string itemFullPath)
        {
            return CreateAndRegisterFileSystemOperation(FileSystemChangeType.FILE_ACTION_ADDED, itemFullPath).Id;
        }

        public string RegisterFileUpdateOperation(string fileFullPath)
        {
            return CreateAndRegisterFileSystemOperation(FileSystemChangeType.FILE_ACTION_MODIFIED, fileFullPath).Id;
        }

        public string RegisterItemRenameOperation(string renamedItemFullPath)
        {
            return CreateAndRegisterFileSystemOperation(FileSystemChangeType.FILE_ACTION_RENAMED_NEW_NAME, renamedItemFullPath).Id;
        }

        public string RegisterItemRemoveOperation(string itemFullPath)
        {
            return CreateAndRegisterFileSystemOperation(FileSystemChangeType.FILE_ACTION_REMOVED, itemFullPath).Id;
        }

        /// <summary>
        /// ConcurrentDictionary allows entries to be removed while it is being enumerated, so the
        /// lazy Where is consumed directly by the removal loop.
        /// </summary>
        public void RemoveExpiredRegisteredFileSystemOperations()
        {
            var expiredRegisteredFileSystemOperations =
                registeredFileSystemOperations.Where(o =>
                    o.Value.ExpirationDateTimeUtc < DateTime.UtcNow);

            foreach (var expiredRegisteredFilesSystemOperation in expiredRegisteredFileSystemOperations)
            {
                UnregisterFileSystemOperation(expiredRegisteredFilesSystemOperation.Key);
            }
        }

        /// <summary>
        /// The path must be root-relative, in the same form GetRootDocPath produced at
        /// registration; a full path never matches. A true result means the event matched a live
        /// registration, even when the entry itself is kept.
        /// </summary>
        public bool RemoveRegisteredFileSystemOperation(string itemRelativePath, FileSystemChangeType operationType)
        {
            var registeredFileSystemOperation = GetRegisteredFileSystemOperation(itemRelativePath, operationType);
            if (registeredFileSystemOperation == null)
            {
                return false;
            }

            RemoveRegisteredFileSystemOperation(registeredFileSystemOperation);
            
            return true;
        }

        public void UnregisterFileSystemOperation(string fileSystemOperationId)
        {
            registeredFileSystemOperations.TryRemove(fileSystemOperationId, out _);
        }

        public void UnregisterAllFileSystemOperations()
        {
            foreach (var fileSystemOperation in registeredFileSystemOperations)
            {
                UnregisterFileSystemOperation(fileSystemOperation.Key);
            }
        }

        /// <summary>
        /// A full path is required here; only its root-relative form is stored and later compared.
        /// </summary>
        private FileSystemOperation CreateAndRegisterFileSystemOperation(FileSystemChangeType operationType, [NotNull] string operationFullPath)
        {
            var operationRelativePath = pathHelper.GetRootDocPath(operationFullPath);
            return RegisterFileSystemOperation(CreateFileSystemOperation(operationType, operationRelativePath));
        }

        private FileSystemOperation CreateFileSystemOperation(FileSystemChangeType operationType, string operationRelativePath)
        {
            return new FileSystemOperation(
                operationType,
                operationRelativePath,
                GetOperationExpirationDateTime(),
                GetWaitingTimeForDuplicateActionDateTime());
        }

        private FileSystemOperation RegisterFileSystemOperation(FileSystemOperation fileSystemOperation)
        {
            // If an entry with the same Id already exists, TryAdd leaves it in place, and the
            // passed operation is returned either way.
            registeredFileSystemOperations.TryAdd(fileSystemOperation.Id, fileSystemOperation);
            return fileSystemOperation;
        }

        private FileSystemOperation GetRegisteredFileSystemOperation(string itemRelativePath, FileSystemChangeType operationType)
        {
            // Only the first live match is used; entries past their expiration are skipped even if
            // they have not been purged yet.
            return registeredFileSystemOperations.Values.FirstOrDefault(o =>
                o.Type == operationType &&
                o.RelativePath == itemRelativePath &&
                o.ExpirationDateTimeUtc > DateTime.UtcNow);
        }

        private void RemoveRegisteredFileSystemOperation([NotNull] FileSystemOperation registeredFileSystemOperation)
        {
            // Modify operations are never removed on a match, so every modify event within the
            // 3-second expiration window keeps matching the same entry.
            if (registeredFileSystemOperation.Type == FileSystemChangeType.FILE_ACTION_MODIFIED)
            {
                return;
            }

            // The file system action can fire repeatedly, so we need to use this waiting interval for possible duplicate action;
            if (registeredFileSystemOperation.WaitingTimeForDuplicateActionDateDateTimeUtc < DateTime.UtcNow)
            {
                // Example: an entry registered at time t, matched at t+0.5s, stays registered and
                // matches again; matched at t+1.5s, it is removed here.
                UnregisterFileSystemOperation(registeredFileSystemOperation.Id);
            }

            if (registeredFileSystemOperation.Type == FileSystemChangeType.FILE_ACTION_REMOVED)
            {
                // Child entries are dropped even when the removed parent itself is kept because it
                // is still inside its duplicate window.
                RemoveChildRegisteredFileSystemOperations(registeredFileSystemOperation);
            }
        }

        private void RemoveChildRegisteredFileSystemOperations(FileSystemOperation parentRegisteredFileSystemOperation)
        {
            // The separator is appended so that only true descendants match: for parent "Docs\A"
            // the prefix "Docs\A\" matches "Docs\A\b.txt" but not "Docs\AB\c.txt".
            var parentFilesSystemOperationPath = parentRegisteredFileSystemOperation.RelativePath + Path.DirectorySeparatorChar;
            var childFilesSystemOperations = registeredFileSystemOperations.Where(o =>
                o.Value.RelativePath.StartsWith(parentFilesSystemOperationPath))
                .Select(o => o.Key);
            foreach (var childFileSystemOperation in childFilesSystemOperations)
            {
                UnregisterFileSystemOperation(childFileSystemOperation);
            }
        }


        private DateTime GetOperationExpirationDateTime()
        {
            return DateTime.UtcNow.AddSeconds(RegisteredFileSystemOperationExpirationInterval);
        }


        private DateTime GetWaitingTimeForDuplicateActionDateTime()
        {
            return DateTime.UtcNow.AddSeconds(WaitingTimeIntervalForPossibleDuplicateAction);
        }
    }
}
