/*
 * Retries the web upload of a document whose sync record exists but is not synchronized.
 * GetPushActionStrategy resolves the target sync item and then applies three gates in order. The
 * item must be a non-container that is not yet synchronized. Its parent container must be
 * synchronized and linked. The parent's synced-document count must be within the limit. Each
 * failed gate yields an empty strategy with its own skip reason. Otherwise
 * RetryCreateDocumentOnWebPushActionStrategy gets the full path, parent and item.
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
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies.WebPushActionStrategies;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActions
{
    public class RetryUploadPushAction : NewItemPushAction
    {
        /// <summary>
        /// Used only for the parent container's document-count limit check.
        /// </summary>
        private readonly ISynchronizationHelper synchronizationHelper;

        public RetryUploadPushAction(IUnityContainer unityContainer,
                                     IPathHelper pathHelper,
                                     IEnvironmentHelper environmentHelper,
                                     IAlternateDataStreamManager alternateDataStreamManager,
                                     IFileInfoHelper fileInfoHelper,
                                     ISynchronizationHelper synchronizationHelper,
                                     INdSyncFileSystemOperationHelper ndSyncFileSystemOperationHelper,
                                     IActionLogger actionLogger)
            : base(unityContainer, pathHelper, environmentHelper, alternateDataStreamManager, fileInfoHelper, ndSyncFileSystemOperationHelper, actionLogger)
        {
            this.synchronizationHelper = synchronizationHelper;
        }

        /// <summary>
        /// Falls through the item's LocalPath, then the parent record's path, then the directory of
        /// the action path.
        /// </summary>
        protected override string ParentContainerRelativePath => ItemSyncInfo?.LocalPath ?? ParentContainerSyncItem?.RelativePath ?? Path.GetDirectoryName(ActionInfo.ItemRelativePath);

        public override PushActionType Type => PushActionType.RetryCreate;

        /// <summary>
        /// Both sources hang off ItemSyncInfo or ParentContainerSyncItem, so this is null until
        /// GetPushActionStrategy has filled them.
        /// </summary>
        public override string ParentContainerEnvelopeId => ItemSyncInfo?.ParentContainerEnvelopeId ?? ParentContainerSyncItem?.EnvelopeId;

        public override IPushActionStrategy GetPushActionStrategy(INdSyncStorage ndSyncStorage)
        {
            // Assigned first because the later checks and the parent-related overrides all read
            // ItemSyncInfo.
            ItemSyncInfo = GetTargetSyncItem(ndSyncStorage);

            // A missing item also lands here and is reported as ItemAlreadySynced.
            if (!CheckIfNeedToRetryUpload())
            {
                ActionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage, "Does not need to retry upload");
                return new EmptyPushActionStrategy(PushActionSkipReason.ItemAlreadySynced);
            }

            // Always true at this point, since the check above passes only non-container items.
            IsItemFile = ItemSyncInfo.IsContainer == false;
            // Runs after ItemSyncInfo is set, so ParentContainerRelativePath and
            // ParentContainerEnvelopeId already reflect the target item.
            ParentContainerSyncItem = GetParentContainerSyncItem(ndSyncStorage);

            if (!CheckIfParentContainerSynced())
            {
                ActionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage, "Parent container not synced");
                return new EmptyPushActionStrategy(PushActionSkipReason.ParentContainerNotSynced);
            }

            // Checked only after the parent is known synced, so ParentContainerSyncItem is
            // non-null here.
            if (!CheckIfParentContainerSyncListHasFreeSpace(ndSyncStorage))
            {
                ActionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage, "Parent container synced but but too much items in container");
                return new EmptyPushActionStrategy(PushActionSkipReason.ContainerSyncListIsFull);
            }

            ActionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage, "Default resolve");
            return UnityContainer.Resolve<RetryCreateDocumentOnWebPushActionStrategy>().Initialize(ItemFullPath, ParentContainerSyncItem, ItemSyncInfo, ndSyncStorage);
        }

        private SyncItem GetTargetSyncItem(INdSyncStorage ndSyncStorage)
        {
            // Same envelope-id-first rule as the other push actions: the first target item by id,
            // else the first tracked item at ItemRelativePath for the user, else null.
            return !string.IsNullOrWhiteSpace(ActionInfo.ItemEnvelopeId) ? ndSyncStorage.SyncItems.GetPushActionTargetItems(ActionInfo).FirstOrDefault() : ndSyncStorage.SyncItems.GetTrackedItemsByPath(ItemRelativePath, UserId).FirstOrDefault();
        }

        private bool CheckIfNeedToRetryUpload()
        {
            // A null IsContainer or IsSynchronized fails these explicit false comparisons, so such
            // records are not retried.
            return ItemSyncInfo != null && ItemSyncInfo.IsContainer == false && ItemSyncInfo.IsSynchronized == false;
        }

        private bool CheckIfParentContainerSynced()
        {
            // Both flags must be true; a synchronized but unlinked parent still blocks the retry.
            return ParentContainerSyncItem != null && ParentContainerSyncItem.IsSynchronized && ParentContainerSyncItem.IsLinked;
        }

        private bool CheckIfParentContainerSyncListHasFreeSpace(INdSyncStorage ndSyncStorage)
        {
            return !synchronizationHelper.DoesContainerSyncedDocumentsCountExceedLimitation(ParentContainerSyncItem, ndSyncStorage);
        }
    }
}
