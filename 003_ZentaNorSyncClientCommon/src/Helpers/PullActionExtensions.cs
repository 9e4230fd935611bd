/*
 * Content is downloaded for updates, and for creates only when the target is not a container;
 * other action types need no download.
 */
namespace ZentaNor.SyncClient.Common.Helpers
{
    using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Actions;
    using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Models;

    public static class PullActionExtensions
    {
        public static bool CheckIfDownloadContentPullAction(this PullActionBase pullAction)
        {
            return pullAction.Type == PullActionType.Update || (pullAction.Type == PullActionType.Create && !pullAction.IsTargetItemContainer);
        }
    }
}
