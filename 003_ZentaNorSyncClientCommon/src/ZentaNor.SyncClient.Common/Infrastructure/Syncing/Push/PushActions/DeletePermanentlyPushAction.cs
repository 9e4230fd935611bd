/*
 * Permanently deletes one item on the server by choosing the strategy that matches what the local
 * database knows about it. GetPushActionStrategy first looks the item up through
 * GetDeletedItemSyncInfo and stores the result in ItemSyncInfo, which the inherited path and
 * parent-id properties then read. A missing record yields a skip strategy. A found record is sent
 * to the file or the container web strategy, depending on IsContainer.
 */
using Microsoft.Practices.Unity;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.DbSetExtensions;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies.WebPushActionStrategies;
using System;
using System.Linq;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActions
{
    public class DeletePermanentlyPushAction : PushActionBase
    {
        private readonly IUnityContainer unityContainer;

        private readonly IActionLogger actionLogger;

        public DeletePermanentlyPushAction(IUnityContainer unityContainer, IActionLogger actionLogger)
        {
            this.unityContainer = unityContainer;
            this.actionLogger = actionLogger;
        }

        public override PushActionType Type => PushActionType.DeletePermanently;

        /// <summary>
        /// Reads only the sync record, so the value is null until GetPushActionStrategy has found
        /// one.
        /// </summary>
        public override string ParentContainerEnvelopeId => this.ItemSyncInfo?.ParentContainerEnvelopeId;

        public override IPushActionStrategy GetPushActionStrategy(INdSyncStorage ndSyncStorage)
        {
            // Must come first: the null check, IsItemFile and both strategy branches all read
            // ItemSyncInfo.
            this.ItemSyncInfo = this.GetDeletedItemSyncInfo(ndSyncStorage);

            if (this.ItemSyncInfo == null)
            {
                return new EmptyPushActionStrategy(PushActionSkipReason.ItemNotFoundInDatabase);
            }

            // The setter writes through to ActionInfo.IsItemFile, so whoever holds that info
            // object sees the result too.
            this.IsItemFile = !this.ItemSyncInfo.IsContainer;

            if (this.IsItemFile)
            {
                this.actionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage, "Item is file");
                return this
                    .unityContainer
                    .Resolve<DeleteDocumentPermanentlyOnWebPushActionStrategy>()
                    .Initialize(this.ItemSyncInfo, ndSyncStorage);
            }
            else
            {
                this.actionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage, "Item is container");
                return this
                    .unityContainer
                    .Resolve<DeleteContainerPermanentlyOnWebPushActionStrategy>()
                    .Initialize(this.ItemSyncInfo, ndSyncStorage);
            }
        }

        /// <summary>
        /// An envelope id on the action wins; without one, the item is looked up by path for this
        /// user and the first match is taken.
        /// </summary>
        private SyncItem GetDeletedItemSyncInfo(INdSyncStorage ndSyncStorage)
        {
            if (!string.IsNullOrWhiteSpace(this.ActionInfo.ItemEnvelopeId))
            {
                return ndSyncStorage
                    .SyncItems
                    .GetPushActionTargetItems(this.ActionInfo)
                    .FirstOrDefault();
            }

            // On the first call ItemSyncInfo is still null, so ItemRelativePath falls back to the
            // path stored in ActionInfo.
            return ndSyncStorage
                .SyncItems
                .GetTrackedItemsByPath(this.ItemRelativePath, this.UserId)
                .FirstOrDefault();
        }
    }
}
