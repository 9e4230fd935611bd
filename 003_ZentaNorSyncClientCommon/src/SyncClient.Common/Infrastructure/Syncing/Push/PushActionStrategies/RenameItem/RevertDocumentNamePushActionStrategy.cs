/*
 * Puts a document's file name back through ISyncItemRestorer.RevertFileName, after Initialize has
 * stored the document item and the new name.
 */
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;
using System.Threading;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies.RenameItem
{
  public class RevertDocumentNamePushActionStrategy: IPushActionStrategy
  {
    private string newDocumentName;
    private readonly ISyncItemRestorer syncItemRestorer;

    /// <summary>
    /// Protected so that subclasses can read the document item. It is set only in Initialize.
    /// </summary>
    protected SyncItem DocumentSyncItem { get; private set; }

    public RevertDocumentNamePushActionStrategy(ISyncItemRestorer syncItemRestorer)
    {
      this.syncItemRestorer = syncItemRestorer;
    }

    public RevertDocumentNamePushActionStrategy Initialize(SyncItem documentSyncItem, string newDocumentName)
    {
      DocumentSyncItem = documentSyncItem;
      this.newDocumentName = newDocumentName;
      return this;
    }

    /// <summary>
    /// Because this is virtual, an override can add steps around the revert. Like the container
    /// revert, the result is true only in its second flag.
    /// </summary>
    public virtual PushActionResult Execute(CancellationToken token = default)
    {
      syncItemRestorer.RevertFileName(DocumentSyncItem, newDocumentName);
      return new PushActionResult(false, true, false, false, false);
    }
  }
}
