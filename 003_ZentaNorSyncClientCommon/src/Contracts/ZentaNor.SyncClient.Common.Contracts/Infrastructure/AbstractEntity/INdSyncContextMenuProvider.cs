/*
 * Declares two ways to build context menu item arrays: from the selected local item paths, or from
 * envelope, parent container and user identifiers.
 */
using ZentaNor.SyncClient.Common.Infrastructure.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity
{
    public interface INdSyncContextMenuProvider
    {
        NdSyncContextMenuItem[] GetContextMenuItems(string[] selectedItemsPaths);
        NdSyncContextMenuItem[] GetContextMenuItems(string envelopeId, string parentContainerId, string userId);
    }
}
