/*
 * Message with one settable property holding a recently synced document.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.Messages
{
  using SyncClient.Common.DAL.Models;

  public class RecentlySyncedDocumentUpdatedMessage
  {
    public RecentlySyncedDocument UpdatedRecentlySyncedDocument { get; set; }
  }
}
