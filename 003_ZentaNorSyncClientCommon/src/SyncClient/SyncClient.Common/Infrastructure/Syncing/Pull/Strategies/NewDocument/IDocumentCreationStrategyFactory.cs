/*
 * Chooses how a new document from a change command is created, given its target folder's full
 * path, the sync storage and the document's local name.
 */
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Strategies.NewDocument
{
    public interface IDocumentCreationStrategyFactory
    {
        IDocumentCreationStrategy GetDocumentCreationStrategy(ChangeCommand newDocumentChangeCommand,
            string documentTargetFolderFullPath, INdSyncStorage ndSyncStorage, string documentLocalName);
    }
}
