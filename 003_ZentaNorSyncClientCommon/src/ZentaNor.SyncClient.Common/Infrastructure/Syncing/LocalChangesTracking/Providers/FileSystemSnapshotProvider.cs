/*
 * Builds disk snapshots of the sync folder at three scopes: the whole tree recursively, one
 * folder's direct contents, or a single item. Each path becomes an ItemSnapshot through
 * ToItemSnapshot, which reads the envelope id from the item's alternate data stream and takes
 * dates only for files. Items the path helper reports as too long are then filtered out. Both
 * folder scopes go through CreateSnapshot, which returns an empty snapshot for a missing folder,
 * honours cancellation and then calls PopulateParentContainerIdsInSnapshot. The single-item scope
 * reads the parent's id from disk instead and skips that call.
 */
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.LocalChangesTracking.Models;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using IEnvironmentHelper = ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity.IEnvironmentHelper;
using IFileInfoHelper = ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity.IFileInfoHelper;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.LocalChangesTracking.Providers
{
    /// <summary>
    /// Takes a snapshot of the items in the ndSync folder as they are on disk: path, envelope id (kept in the item's
    /// alternate data stream), dates and kind, so that it can be matched with the snapshot of the storage.
    /// Items whose path is too long are not synchronized and are left out, as they are from the storage snapshot.
    /// </summary>
    public class FileSystemSnapshotProvider : IFileSystemSnapshotProvider
    {
        private readonly IPathHelper pathHelper;
        private readonly IEnvironmentHelper environmentHelper;
        private readonly IFileInfoHelper fileInfoHelper;
        private readonly IAlternateDataStreamManager alternateDataStreamManager;

        public FileSystemSnapshotProvider(IPathHelper pathHelper, IEnvironmentHelper environmentHelper, IFileInfoHelper fileInfoHelper,
            IAlternateDataStreamManager alternateDataStreamManager)
        {
            this.pathHelper = pathHelper;
            this.environmentHelper = environmentHelper;
            this.fileInfoHelper = fileInfoHelper;
            this.alternateDataStreamManager = alternateDataStreamManager;
        }

        public FileSystemSnapshot GetFileSystemSnapshot(string userId, CancellationToken token)
        {
            // In recursive mode every item starts with an empty parent id, because CreateSnapshot
            // passes an empty folder id for AllDirectories; PopulateParentContainerIdsInSnapshot
            // runs afterwards.
            return CreateSnapshot(userId, pathHelper.NdSyncRootFolderPath, SearchOption.AllDirectories, token);
        }

        public FileSystemSnapshot GetItemFileSystemSnapshot(string userId, string itemRelativePath)
        {
            var itemFullPath = pathHelper.GetFileSystemFullPath(itemRelativePath);
            // A path that is neither an existing folder nor an existing file gives an empty
            // snapshot instead of a read on a missing item.
            var itemSnapshots = pathHelper.DirectoryExists(itemFullPath) || fileInfoHelper.Exists(itemFullPath)
                ? new[] { ToItemSnapshot(userId, itemFullPath, GetParentEnvelopeId(itemFullPath)) }
                : new ItemSnapshot[0];

            // The filter runs after the snapshot is built because the length check needs its
            // relative path and kind; parent ids here are not passed through
            // PopulateParentContainerIdsInSnapshot.
            return new FileSystemSnapshot(itemSnapshots.Where(snapshot => !CheckIfItemWithTooLongPath(snapshot)).ToList());
        }

        public FileSystemSnapshot GetFolderContentSnapshot(string userId, string folderRelativePath, CancellationToken token)
        {
            // Only the folder's direct entries are listed, so each one gets the folder's own
            // envelope id as its parent.
            return CreateSnapshot(userId, pathHelper.GetFileSystemFullPath(folderRelativePath), SearchOption.TopDirectoryOnly, token);
        }

        private FileSystemSnapshot CreateSnapshot(string userId, string folderFullPath, SearchOption searchOption, CancellationToken token)
        {
            // A missing folder yields an empty snapshot rather than an enumeration error.
            if (!pathHelper.DirectoryExists(folderFullPath))
            {
                return new FileSystemSnapshot(new List<ItemSnapshot>());
            }

            // Only in top-directory mode do all entries share one parent, the folder itself; in
            // recursive mode parents differ, so an empty id is passed.
            var folderEnvelopeId = searchOption == SearchOption.TopDirectoryOnly ? ReadEnvelopeId(folderFullPath) : string.Empty;

            // The token is handed to the enumeration through WithCancellation, and ToList forces
            // the whole listing and every stream read here.
            var itemsSnapshots = environmentHelper.EnumerateFileSystemEntries(folderFullPath, searchOption)
                .WithCancellation(token)
                .Select(itemFullPath => ToItemSnapshot(userId, itemFullPath, folderEnvelopeId))
                .Where(snapshot => !CheckIfItemWithTooLongPath(snapshot))
                .ToList();

            // If cancellation was requested but the enumeration ended without throwing, this still
            // throws OperationCanceledException, so no list is returned.
            token.ThrowIfCancellationRequested();

            var snapshot = new FileSystemSnapshot(itemsSnapshots);
            // Called only once the snapshot holds every item, so it can work across all of them.
            snapshot.PopulateParentContainerIdsInSnapshot();

            return snapshot;
        }

        private ItemSnapshot ToItemSnapshot(string userId, string itemFullPath, string parentContainerEnvelopeId)
        {
            // The kind is read once and chooses the dates: a folder gets no creation time and
            // DateTime.MinValue as its last write time.
            var isDirectory = pathHelper.DirectoryExists(itemFullPath);

            return new ItemSnapshot(
                userId,
                ReadEnvelopeId(itemFullPath),
                parentContainerEnvelopeId,
                pathHelper.GetRootDocPath(itemFullPath),
                isDirectory ? default(System.DateTime?) : fileInfoHelper.GetCreationTimeUtc(itemFullPath),
                isDirectory ? System.DateTime.MinValue : fileInfoHelper.GetLastWriteTimeUtc(itemFullPath),
                isDirectory);
        }

        private string GetParentEnvelopeId(string itemFullPath)
        {
            // Items directly under the sync root have no parent container, so the root's stream is
            // not read. Both sides are trimmed of a trailing separator, so "C:\Sync\" and
            // "C:\Sync" compare equal; the comparison is ordinal and case-sensitive.
            var parentFolderFullPath = Path.GetDirectoryName(itemFullPath);

            return string.Equals(parentFolderFullPath?.TrimEnd(Path.DirectorySeparatorChar), pathHelper.NdSyncRootFolderPath.TrimEnd(Path.DirectorySeparatorChar))
                ? string.Empty
                : ReadEnvelopeId(parentFolderFullPath);
        }

        private string ReadEnvelopeId(string itemFullPath)
        {
            // A missing stream value becomes an empty string, so snapshots never carry a null
            // envelope id.
            return alternateDataStreamManager.ReadAltStream(itemFullPath, ConstantValues.EnvelopeId) ?? string.Empty;
        }

        private bool CheckIfItemWithTooLongPath(ItemSnapshot fileSystemItemSnapshot)
        {
            // The relative path is turned back into a full path for the check; the second argument
            // is true for files and false for folders.
            return pathHelper.CheckIfItemPathIsTooLong(pathHelper.GetFileSystemFullPath(fileSystemItemSnapshot.RelativePath), !fileSystemItemSnapshot.IsDirectory);
        }
    }
}
