/*
 * Offers ways to keep an updated document SyncItem: as an unsaved document, as a copy, as an
 * unofficial version or as a copy of one. Only CreateDocumentUnofficialVersion takes a token and
 * returns a bool.
 */
using ZentaNor.SyncClient.Common.DAL.Models;
using System.Threading;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push
{
    public interface IUpdateConflictSolver
    {
        void SaveAsUnsavedDocument(SyncItem updatedDocumentSyncItem);
        void SaveAsDocumentCopy(SyncItem updatedDocumentSyncItem);
        bool CreateDocumentUnofficialVersion(SyncItem updatedDocumentSyncItem, CancellationToken token = default(CancellationToken));
        void SaveAsDocumentUnofficialVersionCopy(SyncItem updatedDocumentSyncItem);
    }
}
