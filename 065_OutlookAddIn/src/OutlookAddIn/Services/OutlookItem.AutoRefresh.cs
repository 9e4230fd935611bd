/*
 * Switches an item's auto-refresh subscription on the shared service, always passing the item
 * itself.
 */
using ZentaNor.LorsaZa.OutlookAddIn.Models;

namespace ZentaNor.LorsaZa.OutlookAddIn
{
    public abstract partial class OutlookItem
    {
        /// <summary>
        /// Any action other than Subscribe unsubscribes.
        /// </summary>
        private void HandleInspectorAutoRefreshEvents(SubsriptionAction action)
        {
            if (action == SubsriptionAction.Subscribe)
            {
                _autoRefreshService.Subscribe(this);
            }
            else
            {
                _autoRefreshService.Unsubscribe(this);
            }
        }
    }
}
