/*
 * Chooses whether an item subscribes to or leaves auto-refresh.
 */
namespace ZentaNor.LorsaZa.OutlookAddIn.Models
{
    public enum SubsriptionAction
    {
        Subscribe,
        Unsubscribe
    }
}
