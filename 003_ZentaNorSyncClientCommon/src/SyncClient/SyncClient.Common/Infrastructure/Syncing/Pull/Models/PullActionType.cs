/*
 * Lists the kinds of pull action, numbered implicitly from zero, so Create is the default value.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Models
{
    public enum PullActionType
    {
        Create,
        Rename,
        Update,
        Move,
        Delete,
        Unsync,
        Purge,
        Unlink,
        Relink,
        AddToSync,
        RemoveFromSync,
    }
}
