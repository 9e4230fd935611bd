/*
 * Declares deletion of container folders and synchronized documents, addressed either by relative
 * path with a user identifier or by a loaded SyncItem or NdContainer. Each call takes a storage,
 * and most take a deleted-on-web flag that the caller passes in.
 */
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity
{
    public interface ISyncItemRemover
    {
        void DeleteNdContainerFolderByRelativePath(string relativePath, INdSyncStorage ndSyncStorage, string userId, bool isContainerDeletedOnWeb);
        void DeleteNdContainerFolderWithChildByRelativePath(string relativePath, INdSyncStorage ndSyncStorage, string userId, bool isContainerDeletedOnWeb);
        void DeleteSynchronizedDocumentByRelativePath(string relativePath, INdSyncStorage ndSyncStorage, string userId,
            bool isDocumentDeletedOnWeb);
        void DeleteSynchronizedDocument(SyncItem documentSyncItem, INdSyncStorage ndSyncStorage, bool isDocumentDeletedOnWeb);
        /// <summary>
        /// Takes only the ancestor container and the storage, with no deleted-on-web flag.
        /// </summary>
        void DeleteAncestorsContainersIfNeeded(NdContainer ancestorNdContainer, INdSyncStorage ndSyncStorage);
        void DeleteNdContainerWithChildContainers(NdContainer ndContainerToDelete, INdSyncStorage ndSyncStorage, bool isContainerDeletedOnWeb);
        void DeleteNdContainerFolder(NdContainer ndContainerToDelete, INdSyncStorage ndSyncStorage, bool isContainerDeletedOnWeb);
    }
}
