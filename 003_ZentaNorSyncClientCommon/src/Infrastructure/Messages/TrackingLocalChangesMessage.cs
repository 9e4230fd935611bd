/*
 * Message with one settable flag telling whether tracking is in progress.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.Messages
{
  public class TrackingLocalChangesMessage
  {
    public bool IsInProgress { get; set; }
  }
}
