/*
 * Resolves the strategy that permanently applies a rename to a tracked document or container.
 * Initialize stores the file-name part of the action's previous name, and the path properties
 * combine it with the item's directory. GetPushActionStrategy finds the sync item by envelope id
 * or by that derived path. It picks a document or container rename strategy flagged
 * renamePermanently, or an empty strategy with ItemForPermanentlyRenameIsNull. Initialize must run
 * before the path properties or the strategy lookup are used.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Practices.Unity;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.DbSetExtensions;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies.RenameItem;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActions
{
    public class RenamePermanentlyPushAction : PushActionBase
    {
        private readonly IUnityContainer unityContainer;
        private readonly IPathHelper pathHelper;
        private readonly IActionLogger actionLogger;

        /// <summary>
        /// Filled from ActionInfo.ItemPreviousName in Initialize; null until then.
        /// </summary>
        private string itemNewName;

        public RenamePermanentlyPushAction(IUnityContainer unityContainer, IPathHelper pathHelper, IActionLogger actionLogger)
        {
            this.unityContainer = unityContainer;
            this.pathHelper = pathHelper;
            this.actionLogger = actionLogger;
        }

        /// <summary>
        /// Prefers the tracked item's path, then the container's local path, and only otherwise
        /// derives one from the action path and its own file name.
        /// </summary>
        private string ItemRelativePath => ItemSyncInfo?.RelativePath ?? ItemNdContainer?.ContainerLocalPath ?? pathHelper.GetRenamedItemPreviousPath(ActionInfo.ItemRelativePath, Path.GetFileName(ActionInfo.ItemRelativePath));

        /// <summary>
        /// Keeps the directory of ItemRelativePath and swaps in itemNewName; for example directory
        /// "Docs" with itemNewName "b.txt" gives "Docs" combined with "b.txt".
        /// </summary>
        public override string ItemOldRelativePath => Path.Combine(Path.GetDirectoryName(ItemRelativePath), itemNewName);


        public override PushActionType Type => PushActionType.RenamePermanently;



        public override PushActionBase Initialize(PushActionInfo pushActionInfo)
        {
            base.Initialize(pushActionInfo);
            // Path.GetFileName drops any directory part that ItemPreviousName carries.
            itemNewName = Path.GetFileName(ActionInfo.ItemPreviousName);
            return this;
        }



        public override IPushActionStrategy GetPushActionStrategy(INdSyncStorage ndSyncStorage)
        {
            // ItemOldRelativePath is read while resolving this, before the assignment, so a path
            // lookup uses whatever ItemSyncInfo held before this call.
            ItemSyncInfo = GetRenamedItemSyncInfo(ndSyncStorage);

            if (ItemSyncInfo != null)
            {
                // A null IsContainer counts as not a file here, because only an explicit false
                // makes IsItemFile true.
                IsItemFile = ItemSyncInfo.IsContainer == false;

                if (IsItemFile)
                {
                    actionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage, "Default resolve for item");
                    return unityContainer.Resolve<RenameDocumentPushActionStrategy>().Initialize(ItemSyncInfo, itemNewName, ItemRelativePath, ndSyncStorage, renamePermanently: true);
                }
                else
                {
                    NdContainer targetRenamedNdContainer = GetRenamedNdContainer(ndSyncStorage);

                    // A container with no matching NdContainer falls through to the same empty
                    // strategy as a missing sync item.
                    if (targetRenamedNdContainer != null)
                    {
                        actionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage, "Default resolve for container");
                        return unityContainer.Resolve<RenameContainerPushActionStrategy>().Initialize(ItemSyncInfo, itemNewName, ItemRelativePath, ndSyncStorage, targetRenamedNdContainer, renamePermanently: true);
                    }
                }
            }

            actionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage, "Item For Permanently Rename Is Null");
            return new EmptyPushActionStrategy(PushActionSkipReason.ItemForPermanentlyRenameIsNull);
        }



        private SyncItem GetRenamedItemSyncInfo(INdSyncStorage ndSyncStorage)
        {
            // With an envelope id the action's target items are used; otherwise the first tracked
            // item at ItemOldRelativePath for this user; null when none match.
            return !string.IsNullOrWhiteSpace(ActionInfo.ItemEnvelopeId) ? ndSyncStorage.SyncItems.GetPushActionTargetItems(ActionInfo).FirstOrDefault() : ndSyncStorage.SyncItems.GetTrackedItemsByPath(ItemOldRelativePath, UserId).FirstOrDefault();
        }

        private NdContainer GetRenamedNdContainer(INdSyncStorage ndSyncStorage)
        {
            // Chooses its lookup on the same envelope-id rule as GetRenamedItemSyncInfo, so a
            // container sync item and its NdContainer are found the same way.
            return !string.IsNullOrWhiteSpace(ActionInfo.ItemEnvelopeId) ? ndSyncStorage.NdContainers.GetTargetNdContainer(ActionInfo) : ndSyncStorage.NdContainers.GetNdContainerByLocalPath(ItemOldRelativePath, UserId);
        }
    }
}
