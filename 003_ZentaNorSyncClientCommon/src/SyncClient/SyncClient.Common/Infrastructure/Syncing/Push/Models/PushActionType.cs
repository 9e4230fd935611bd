/*
 * Lists the kinds of push action, numbered implicitly from zero, so Create is the default value.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push
{
    public enum PushActionType
    {
        Create,
        Update,
        Rename,
        Delete,
        DeletePermanently,
        RetryCreate,
        Move,
        RenamePermanently,
    }
}
