/*
 * Message with one flag, fixed at construction because its setter is private, telling whether push
 * sync deleted any items.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.Messages
{
  public class PushSyncFinishedMessage
  {
    public PushSyncFinishedMessage(bool haveAnyItemsBeenDeletedDuringPushSync)
    {
      HaveAnyItemsBeenDeletedDuringPushSync = haveAnyItemsBeenDeletedDuringPushSync;
    }

    public bool HaveAnyItemsBeenDeletedDuringPushSync { get; private set; }
  }
}
