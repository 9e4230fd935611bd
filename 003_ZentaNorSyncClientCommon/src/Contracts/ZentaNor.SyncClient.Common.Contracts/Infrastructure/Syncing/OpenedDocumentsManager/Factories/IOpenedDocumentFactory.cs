/*
 * Creates IOpenedDocument variants: retrying a creation from a file path and user, and, from a
 * SyncItem, saving as an unsaved document, as a copy or as an unofficial version copy, or
 * restoring synced content.
 */
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.OpenedDocumentsManager.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.OpenedDocumentsManager.Factories
{
    public interface IOpenedDocumentFactory
    {
        IOpenedDocument GetRetryCreateOpenedDocument(string fileFullPath, string userId);
        IOpenedDocument GetSaveAsUnsavedDocumentOpenedDocument(SyncItem documentSyncItem);
        IOpenedDocument GetSaveAsDocumentCopyOpenedDocument(SyncItem documentSyncItem);
        IOpenedDocument GetSaveAsDocumentUnofficialVersionCopyOpenedDocument(SyncItem documentSyncItem);
        IOpenedDocument GetRestoreSyncedContentOpenedDocument(SyncItem documentSyncItem);
    }
}
