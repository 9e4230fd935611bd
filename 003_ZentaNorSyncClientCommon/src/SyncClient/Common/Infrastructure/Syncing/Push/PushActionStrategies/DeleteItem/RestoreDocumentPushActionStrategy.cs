/*
 * Restores a document through the restorer and reports local success with no web call. Unlike
 * DeleteDocumentRestrictedPushActionStrategy, it shows no message and does not first check that
 * the parent directory exists.
 */
using System.Threading;

using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies.DeleteItem
{
    public class RestoreDocumentPushActionStrategy : IPushActionStrategy
    {
        private readonly ISyncItemRestorer syncItemRestorer;

        private SyncItem documentSyncItem;
        private INdSyncStorage ndSyncStorage;

        public RestoreDocumentPushActionStrategy(ISyncItemRestorer syncItemRestorer)
        {
            this.syncItemRestorer = syncItemRestorer;
        }

        public RestoreDocumentPushActionStrategy Initialize(SyncItem documentSyncItem, INdSyncStorage ndSyncStorage)
        {
            this.documentSyncItem = documentSyncItem;
            this.ndSyncStorage = ndSyncStorage;
            return this;
        }

        public PushActionResult Execute(CancellationToken token = default)
        {
            // Initialize must have set documentSyncItem and ndSyncStorage; doesDocumentFileExist
            // is passed as false.
            syncItemRestorer.RestoreDocument(documentSyncItem, ndSyncStorage, doesDocumentFileExist: false);
            return new PushActionResult(wasSkipped: false, wasSuccessfullyExecuted: true, wasExecutedOnWeb: false);
        }
    }
}
