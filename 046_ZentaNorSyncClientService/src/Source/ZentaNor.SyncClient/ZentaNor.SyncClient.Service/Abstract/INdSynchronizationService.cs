/*
 * Declares the WCF service contract through which callers get an item's overlay icon type, get
 * context menu items for a set of selected paths, and run a chosen menu item.
 */
using System.Collections.Generic;
using System.ServiceModel;
using ZentaNor.SyncClient.Common.Infrastructure.Models;

namespace ZentaNor.SyncClient.Service.Abstract
{
    [ServiceContract]
    public interface INdSynchronizationService
    {
        [OperationContract]
        OverlayIconType GetOverlayIconType(string itemFullPath);

        [OperationContract]
        NdSyncContextMenuItem[] GetNdSyncContextMenuItems(IEnumerable<string> selectedItemsPaths);

        [OperationContract]
        void ExecuteContextMenuItemAction(NdSyncContextMenuItem ndSyncContextMenuItem);
    }
}
