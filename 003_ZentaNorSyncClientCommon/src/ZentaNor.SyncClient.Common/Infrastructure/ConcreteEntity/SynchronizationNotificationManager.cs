/*
 * Turns the outcome of a pull synchronization and other sync conditions into notifications for the
 * user. Some are balloon messages sent through the notification provider, and others are messages
 * pushed onto the global event stream. ShowSyncSummaryNotification reports long-path items first,
 * then each purged, unlinked or relinked repository, and falls back to one summary balloon built
 * from the successful pull actions only when no repository balloon was shown. Long-path items are
 * kept only if their container type allows rename and the user has not suppressed them in sync
 * storage. The remaining public methods each raise one fixed notification.
 */
using System.Collections.Generic;
using System.Linq;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Messages;
using ZentaNor.SyncClient.Common.Infrastructure.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Actions;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Models;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Properties;

namespace ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity
{
    public class SynchronizationNotificationManager : ISynchronizationNotificationManager
    {
        private readonly INotificationProvider notificationProvider;
        private readonly IEventStream globalEvents;
        private readonly INdSyncStorageProvider ndSyncStorageProvider;

        /// <summary>
        /// Long-path items in these container types are left out of the long-path notification; an
        /// item with no container type is always kept.
        /// </summary>
        private readonly NdSyncContainerType[] containerTypesThatDoesNotSupportRename =
        {
            NdSyncContainerType.Repository, NdSyncContainerType.Cabinet, NdSyncContainerType.Workspace,
            NdSyncContainerType.Filter
        };

        public SynchronizationNotificationManager(INotificationProvider notificationProvider, IEventStream globalEvents,
            INdSyncStorageProvider ndSyncStorageProvider)
        {
            this.notificationProvider = notificationProvider;
            this.globalEvents = globalEvents;
            this.ndSyncStorageProvider = ndSyncStorageProvider;
        }

        public void ShowSyncSummaryNotification(PullSyncResult pullSyncResult)
        {
            // Long-path items are reported before the repository checks, so they are shown even
            // when the method returns early below.
            var notSupportedLongPaths = pullSyncResult.LongPathItems
                .Select(result => new LongPathItem(result)).ToList();
            ShowLongPathItemsNotification(notSupportedLongPaths);

            var unsupportedPullActionResult = pullSyncResult.PurgedRepositories.Concat(pullSyncResult.UnlinkedRepositories)
                .Concat(pullSyncResult.RelinkedRepositories);
            // Set once any purge, unlink or relink balloon is shown; it stops the summary balloon
            // so the repository change is what the user sees.
            var shownContainerAccessChangeNotificationMessage = false;
            foreach (var executedPullAction in unsupportedPullActionResult)
            {
                var repositoryCaption = string.Format(Resources.RepositoryNameForHeaderFormat, executedPullAction.TargetItemName);
                switch (executedPullAction.PullActionType)
                {
                    case PullActionType.Purge:
                        notificationProvider.ShowErrorBalloonMessageForItem(repositoryCaption, Resources.UnlinkAndRemoveMessage);
                        break;
                    case PullActionType.Unlink:
                        notificationProvider.ShowErrorBalloonMessageForItem(repositoryCaption, Resources.UnlinkMessage);
                        break;
                    case PullActionType.Relink:
                        notificationProvider.ShowInfoBalloonMessageForItem(repositoryCaption, Resources.RelinkMessage);
                        break;
                    default:
                        // Using continue here skips setting the flag, so an action type with no
                        // balloon does not stop the summary.
                        continue;
                }

                shownContainerAccessChangeNotificationMessage = true;
            }

            if (shownContainerAccessChangeNotificationMessage)
            {
                return;
            }

            var summaryNotificationMessageText = GetSummaryMessageForExecutedCommands(pullSyncResult.SuccessfulPullActions);
            // The text is empty when there were no successful actions, or when the single action's
            // type has no message template.
            if (string.IsNullOrWhiteSpace(summaryNotificationMessageText))
            {
                return;
            }

            notificationProvider.ShowInfoBalloonMessage(Resources.NdSyncCaption,
                summaryNotificationMessageText);
        }

        public void ShowLongPathItemsNotification(List<LongPathItem> longPathItems)
        {
            var renameableLongPathItems =
                longPathItems.Where(CheckIfLongPathItemSupportsRename).ToList();
            if (!renameableLongPathItems.Any())
            {
                return;
            }

            // Suppressed ids are read only for the first item's UserId and then applied to every
            // item in the list.
            var suppressedLongPathItemIds =
                GetUserSuppressedLongPathItemsIds(renameableLongPathItems.First().UserId).ToList();
            // Items are matched against the suppressed ids by EnvelopeId.
            var notSuppressedLongPathItems =
                renameableLongPathItems.Where(i => !suppressedLongPathItemIds.Contains(i.EnvelopeId)).ToList();
            if (notSuppressedLongPathItems.Any())
            {
                globalEvents.Push(new ShowLongPathItemsMessage{LongPathItemsList = notSuppressedLongPathItems});
            }
        }

        private bool CheckIfLongPathItemSupportsRename(LongPathItem longPathItem)
        {
            return !longPathItem.ContainerType.HasValue ||
                   !containerTypesThatDoesNotSupportRename.Contains(longPathItem.ContainerType.Value);
        }

        private IEnumerable<string> GetUserSuppressedLongPathItemsIds(string userId)
        {
            // ToList runs the query before the using block disposes the storage, so the ids are
            // not read lazily from a disposed storage.
            using (var ndSyncStorage = ndSyncStorageProvider.GetNdSyncStorage())
            {
                return ndSyncStorage.NotSyncedItems.Where(i => i.UserId == userId).Select(i => i.Id).ToList();
            }
        }

        private string GetSummaryMessageForExecutedCommands(IEnumerable<PullActionResult> pullActionResults)
        {
            // Grouping by envelope id and action type merges repeated results for the same item
            // and action. For example, two Update results for one item form one group and give a
            // single-item message. An Update and a Rename for the same item form two groups and
            // give the generic updated text.
            var groupedByTargetItem = pullActionResults.GroupBy(result => new {result.TargetItemEnvelopeId, result.PullActionType}).ToList();

            switch (groupedByTargetItem.Count)
            {
                case 0:
                    return string.Empty;
                case 1:
                    // Only the first result of the only group is used; every result in that group
                    // has the same item and action type.
                    var executedPullActionResult = groupedByTargetItem.First().First();
                    return GetSummaryMessageTextForSingleExecutedPullAction(executedPullActionResult);
                default:
                    return Resources.SyncUpdatedMessageText;
            }
        }

        private string GetSummaryMessageTextForSingleExecutedPullAction(PullActionResult executedPullActionResult)
        {
            string messageTemplate;

            // Update and Rename share the modified text, and Delete and Unsync share the removed
            // text. Any other type returns an empty string, which the caller treats as nothing to
            // show.
            switch (executedPullActionResult.PullActionType)
            {
                case PullActionType.Create:
                    messageTemplate = Resources.WasAddedFormat;
                    break;
                case PullActionType.Update:
                case PullActionType.Rename:
                    messageTemplate = Resources.WasModifiedFormat;
                    break;
                case PullActionType.Delete:
                case PullActionType.Unsync:
                    messageTemplate = Resources.WasRemovedFormat;
                    break;
                default:
                    return string.Empty;
            }

            return string.Format(messageTemplate, executedPullActionResult.TargetItemName);
        }

        public void ShowContainerSyncStateChangeFailedNotification(UpdateSyncListPullActionBase updateSyncListPullAction)
        {
            // IsAddToSynchronization picks the add or remove failure text; the container path
            // fills the template and the command name becomes the balloon's header.
            var messageTemplate = updateSyncListPullAction.IsAddToSynchronization
                ? Resources.AddingContainerToSynchronizationFailedMessage
                : Resources.RemovingContainerFromSynchronizationFailedMessage;

            notificationProvider.ShowErrorBalloonMessageForItem(updateSyncListPullAction.ChangeCommand.Name,
                string.Format(messageTemplate, updateSyncListPullAction.ContainerPath));
        }

        public void ShowNoInternetConnectionNotification()
        {
            notificationProvider.ShowInfoBalloonMessage(Resources.NdSyncCaption, Resources.NoInternetConnectionMessage);
        }

        public void ShowLowDiskSpaceWarning()
        {
            // Unlike the balloon methods, the low disk space warning is pushed onto the event
            // stream for a subscriber to display.
            globalEvents.Push(new ShowLowDiskSpaceMessage());
        }

        public void ShowNoFreeSpaceLeftNotification()
        {
            // Raised as a warning balloon, while the no-connection message uses an info balloon.
            notificationProvider.ShowWarningBalloonMessage(Resources.NdSyncCaption,
                Resources.SynchronizationPausedDueToInsufficientDiskSpaceMessage);
        }

        public void ShowTrackingLocalChangesFailedNotification()
        {
            notificationProvider.ShowWarningBalloonMessage(Resources.NdSyncCaption,
                Resources.TrackingLocalChangesFailedDueToMissingStableFileSystemSnapshotMessage);
        }
    }
}
