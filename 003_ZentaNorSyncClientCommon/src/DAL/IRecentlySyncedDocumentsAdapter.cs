/*
 * Contract that records document events for a recently synced list: sync, rename, move, delete,
 * unsync, unlink, relink and syncing error. It also reports whether an action on a moved item
 * should be ignored.
 */
namespace ZentaNor.SyncClient.Common.DAL
{
    using System.Collections.Generic;
    using Models;

    public interface IRecentlySyncedDocumentsAdapter
    {
        IEnumerable<RecentlySyncedDocument> GetRecentlySyncedDocuments();

        bool IgnoreActionForMovedItem(string itemId);

        void SyncDocument(SyncItem documentSyncItem);

        void RenameDocument(SyncItem documentSyncItem);

        void MoveFolder(SyncItem syncItem);

        void MoveDocument(SyncItem documentSyncItem);
        
        void DeleteDocument(SyncItem documentSyncItem);

        void UnsyncDocument(SyncItem documentSyncItem);

        void UnlinkDocument(SyncItem documentSyncItem);

        void RelinkDocument(SyncItem documentSyncItem);

        void DocumentSyncingError(SyncItem documentSyncItem);
    }
}
