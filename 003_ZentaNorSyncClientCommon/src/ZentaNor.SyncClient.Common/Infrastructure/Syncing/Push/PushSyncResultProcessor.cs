/*
 * Turns the outcome of a push pass into user notifications for items that were created inside
 * folders which are themselves not synced. Those items are grouped by their parent container
 * envelope id, and each group produces one info balloon. The balloon's header and message depend
 * on whether the group holds one item or several.
 */
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push
{
    /// <inheritdoc cref="IPushSyncResultProcessor" />
    public class PushSyncResultProcessor : IPushSyncResultProcessor
    {
        private readonly INotificationProvider notificationProvider;

        public PushSyncResultProcessor(INotificationProvider notificationProvider)
        {
            this.notificationProvider = notificationProvider;
        }

        public void ProcessPushSyncResult(PushSyncResult pushSyncResult)
        {
            // GroupBy never yields an empty group, so each list passed on has at least one item
            // and the First() calls below cannot fail.
            var groupedByParentFolderCreatedNotSyncedItemsWithinNotSyncedFolders =
                pushSyncResult.CreatedNotSyncedItemsWithinNotSyncedFolders.GroupBy(pushActionInfo =>
                    pushActionInfo.ParentContainerEnvelopeId);

            foreach (var notSyncedFolderCreatedNotSyncedItems in
                     groupedByParentFolderCreatedNotSyncedItemsWithinNotSyncedFolders)
            {
                ShowNotificationForCreatedNotSyncedItemsWithinNotSyncedFolder(notSyncedFolderCreatedNotSyncedItems
                    .ToList());
            }
        }

        private void ShowNotificationForCreatedNotSyncedItemsWithinNotSyncedFolder(
            ICollection<PushActionInfo> notSyncedFolderCreatedNotSyncedItems)
        {
            string notificationHeader =
                GetNotificationHeaderForCreatedNotSyncedItemsWithinNotSyncedFolder(
                    notSyncedFolderCreatedNotSyncedItems);
            string notificationMessage =
                GetNotificationMessageForCreatedNotSyncedItemsWithinNotSyncedFolder(
                    notSyncedFolderCreatedNotSyncedItems);
            notificationProvider.ShowInfoBalloonMessageForItem(notificationHeader, notificationMessage, false);
        }

        private string GetNotificationHeaderForCreatedNotSyncedItemsWithinNotSyncedFolder(
            ICollection<PushActionInfo> notSyncedFolderCreatedNotSyncedItems)
        {
            // With exactly one item the header is that item's file name, for example Budget.xlsx
            // for Projects\Plans\Budget.xlsx; with more items it is a fixed resource string.
            return notSyncedFolderCreatedNotSyncedItems.Count != 1
                ? Properties.Resources.MultipleNotSyncedItemsCreatedWithinNotSyncedFolderMessageHeader
                : GetItemName(notSyncedFolderCreatedNotSyncedItems.First());
        }

        private string GetNotificationMessageForCreatedNotSyncedItemsWithinNotSyncedFolder(
            ICollection<PushActionInfo> notSyncedFolderCreatedNotSyncedItems)
        {
            if (notSyncedFolderCreatedNotSyncedItems.Count == 1)
            {
                var createdNotSyncedItem = notSyncedFolderCreatedNotSyncedItems.First();

                // The first format argument is the localized word for a document or a folder,
                // chosen by IsItemFile; the second is the parent folder name.
                return string.Format(Properties.Resources.SingleNotSyncedItemCreatedWithinNotSyncedFolderMessageFormat,
                    createdNotSyncedItem.IsItemFile
                        ? Properties.Resources.Document
                        : Properties.Resources.FolderContainer,
                    GetParentFolderName(createdNotSyncedItem));
            }

            // For several items the folder name is taken from the first one, since the group
            // shares the parent container envelope id it was grouped by.
            return string.Format(
                Properties.Resources.MultipleNotSyncedItemsCreatedWithinNotSyncedFolderMessageFormat,
                GetParentFolderName(notSyncedFolderCreatedNotSyncedItems.First()));
        }

        private string GetParentFolderName(PushActionInfo pushActionInfo)
        {
            // Example: Projects\Plans\Budget.xlsx gives Projects\Plans from GetDirectoryName, then
            // Plans from GetFileName.
            return Path.GetFileName(Path.GetDirectoryName(pushActionInfo.ItemRelativePath));
        }

        private string GetItemName(PushActionInfo pushActionInfo)
        {
            // Returns the last path segment, for example Budget.xlsx.
            return Path.GetFileName(pushActionInfo.ItemRelativePath);
        }
    }
}
