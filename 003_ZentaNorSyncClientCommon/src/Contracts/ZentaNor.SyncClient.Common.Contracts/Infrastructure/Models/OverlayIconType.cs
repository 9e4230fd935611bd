/*
 * Overlay icon kinds; None is zero, so it is the default for an unset value.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.Models
{
    public enum OverlayIconType
    {
        None,
        Synced,
        NotSynced,
        ContainerSyncedLimit
    }
}
