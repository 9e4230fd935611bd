/*
 * Declares an asynchronous handler that receives one chosen context menu item and returns a Task
 * for its action.
 */
using System.Threading.Tasks;
using ZentaNor.SyncClient.Common.Infrastructure.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity
{
    public interface INdSyncContextMenuHandler
    {
        Task ExecuteContextMenuItemAction(NdSyncContextMenuItem ndSyncContextMenuItem);
    }
}
