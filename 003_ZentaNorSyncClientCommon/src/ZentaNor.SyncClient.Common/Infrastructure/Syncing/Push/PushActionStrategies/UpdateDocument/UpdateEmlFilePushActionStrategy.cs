/*
 * Resolved for .eml files; it adds no behaviour of its own and passes the path and file-info
 * helpers to the not-synced document update strategy.
 */
using Microsoft.Practices.Unity;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies.UpdateDocument
{
    public class UpdateEmlFilePushActionStrategy : UpdateNotSyncedDocumentPushActionStrategy
    {
        public UpdateEmlFilePushActionStrategy(IPathHelper pathHelper, IFileInfoHelper fileInfoHelper)
            : base(pathHelper, fileInfoHelper)
        {
        }
    }
}
