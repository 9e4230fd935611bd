/*
 * Decides how a local change to a tracked document is pushed: GetPushActionStrategy loads the sync
 * item and its parent container, then runs ordered checks and returns either an
 * EmptyPushActionStrategy with a skip reason or an initialized strategy resolved from the Unity
 * container. Selection is not read-only: it sets ItemSyncInfo and the path fields, may write the
 * envelope id into an alternate data stream and update the stored write time, and may re-add a
 * document that fell back under the size limit to the server's sync list. The first matching
 * branch wins, so check order is precedence.
 */
using Microsoft.Practices.Unity;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies.UpdateDocument;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;
using System;
using System.IO;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies.WebPushActionStrategies;
using ZentaNor.Rest.Contracts.Models.V1;
using System.Linq;
using ZentaNor.SyncClient.Common.DAL.DbSetExtensions;
using ZentaNor.SyncClient.Common.Helpers;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActions
{
    public class UpdateDocumentPushAction : PushActionBase
    {
        readonly IUnityContainer unityContainer;
        readonly IPathHelper pathHelper;
        readonly IEnvironmentHelper environmentHelper;
        readonly ISynchronizationHelper synchronizationHelper;
        readonly IFileInfoHelper fileInfoHelper;
        readonly INdSyncClient ndSyncClient;
        readonly IAlternateDataStreamManager alternateDataStreamManager;
        readonly IOverlayIconManager overlayIconManager;
        readonly IActionLogger actionLogger;
        string fileFullPath;
        SyncItem parentContainerSyncItem;

        public UpdateDocumentPushAction(IUnityContainer unityContainer, IPathHelper pathHelper,
            IEnvironmentHelper environmentHelper, ISynchronizationHelper synchronizationHelper,
            IFileInfoHelper fileInfoHelper, INdSyncClient ndSyncClient,
            IAlternateDataStreamManager alternateDataStreamManager, IOverlayIconManager overlayIconManager,
            IActionLogger actionLogger)
        {
            this.unityContainer = unityContainer;
            this.pathHelper = pathHelper;
            this.environmentHelper = environmentHelper;
            this.synchronizationHelper = synchronizationHelper;
            this.fileInfoHelper = fileInfoHelper;
            this.ndSyncClient = ndSyncClient;
            this.alternateDataStreamManager = alternateDataStreamManager;
            this.overlayIconManager = overlayIconManager;
            this.actionLogger = actionLogger;
        }

        public override PushActionType Type => PushActionType.Update;
        /// <summary>
        /// Prefers the item's own parent id and falls back to the parent sync item found during
        /// strategy selection, so it can be null before GetPushActionStrategy runs.
        /// </summary>
        public override string ParentContainerEnvelopeId => ItemSyncInfo?.ParentContainerEnvelopeId ?? parentContainerSyncItem?.EnvelopeId;
        public override bool IsItemFile => true;
        public override bool IsMultiThreadingAllowed => true;

        public override IPushActionStrategy GetPushActionStrategy(INdSyncStorage ndSyncStorage)
        {
            // ItemSyncInfo is assigned here and every helper below reads it, so they must only run
            // after this null check.
            ItemSyncInfo = GetTargetSyncItem(ndSyncStorage);
            if (ItemSyncInfo == null)
            {
                actionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage, $"Item is null");

                return new EmptyPushActionStrategy(PushActionSkipReason.ItemNotFoundInDatabase);
            }

            fileFullPath = pathHelper.GetFileSystemFullPath(ItemRelativePath);
            // Runs before any skip check, so the alternate stream is written even when the action
            // later turns out to be skipped.
            EnsureFileAlternateStreamIsPersisted(fileFullPath);

            parentContainerSyncItem = GetParentContainerSyncItem(ndSyncStorage);
            if (parentContainerSyncItem == null)
            {
                actionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage, $"Parent container sync item is null");

                return new EmptyPushActionStrategy(PushActionSkipReason.ParentContainerNotFoundInDatabase);
            }

            var ndContainer = ndSyncStorage.NdContainers.Find(parentContainerSyncItem.UserId, parentContainerSyncItem.EnvelopeId);
            // cabinetId stays null when no container record exists for the parent; it is passed as
            // is to both size-limit checks.
            var cabinetId = ndContainer?.GetCabinetId();

            if (!ndSyncStorage.SyncItems.IsSyncItemLinked(parentContainerSyncItem))
            {
                actionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage, $"Parent container sync item is not linked");

                return new EmptyPushActionStrategy(PushActionSkipReason.ParentContainerNotLinkedWithServer);
            }

            // Short-circuits so sync-list capacity is only checked for an item unsynced for size
            // whose file now fits. Example: such an item accepted by the server becomes
            // synchronized with LastModifiedDateUtc reset, so the up-to-date check below does not
            // match, the zero-byte and not-synced branches are passed, the size check passes and
            // the document goes to the eml, unofficial or official upload strategy.
            if (CheckIfExceedingFileSizeDocumentBecomesAppropriateSize(cabinetId) && CheckIfParentContainerSyncListHasFreeSpace(ndSyncStorage))
            {
                AddDocumentToSynchronizationList();
                if (ItemSyncInfo.IsSynchronized)
                {
                    overlayIconManager.UpdateOverlayIcon(Path.GetDirectoryName(fileFullPath));
                }
            }

            if (CheckIfActionShouldBeSkipped(out var skipReason))
            {
                return new EmptyPushActionStrategy(skipReason);
            }

            // Comes before the IsSynchronized test, so an item unsynced as zero-byte whose file
            // now has content takes the retry-create path instead of the not-synced update
            // strategy.
            if (CheckIfZeroByteFileGotContentAdded())
            {
                actionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage, $"Zero byte file");

                return unityContainer.Resolve<ZeroByteFileGotContentAddedPushActionStrategy>()
                    .Initialize(ItemSyncInfo, IsApproved);
            }

            if (!ItemSyncInfo.IsSynchronized)
            {
                actionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage, $"Item is not synced");

                return unityContainer.Resolve<UpdateNotSyncedDocumentPushActionStrategy>()
                    .Initialize(ItemSyncInfo);
            }

            // Reached only for synchronized items; a synchronized file now over the limit is
            // dropped from the server sync list instead of uploaded.
            if (!environmentHelper.DoesFileSizeFitInNdWebSizeLimit(fileFullPath, cabinetId))
            {
                actionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage, $"File size is not fit in nd web size limit");

                return unityContainer.Resolve<UpdatedDocumentExceedsSizeLimitationPushActionStrategy>()
                    .Initialize(ItemSyncInfo);
            }

            if (environmentHelper.CheckIfFileHasEmlExtension(ItemSyncInfo.LocalName))
            {
                actionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage, $"File has eml extension");

                return unityContainer.Resolve<UpdateEmlFilePushActionStrategy>()
                    .Initialize(ItemSyncInfo);
            }

            if (ItemSyncInfo.UnofficialVersionNumber != null)
            {
                actionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage, $"Item has unofficial version");

                return unityContainer.Resolve<UpdateDocumentUnofficialVersionOnWebPushActionStrategy>()
                    .Initialize(ItemSyncInfo, ndSyncStorage);
            }

            actionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage, $"Default resolve");

            return unityContainer.Resolve<UpdateDocumentOfficialVersionOnWebPushActionStrategy>()
                .Initialize(ItemSyncInfo, ndSyncStorage);
        }

        /// <summary>
        /// Looks up by the action's envelope id when it has one, otherwise by relative path and
        /// user; in both cases the first match is used and null means no match.
        /// </summary>
        SyncItem GetTargetSyncItem(INdSyncStorage ndSyncStorage)
        {
            if (!string.IsNullOrWhiteSpace(ActionInfo.ItemEnvelopeId))
            {
                return ndSyncStorage.SyncItems.GetPushActionTargetItems(ActionInfo)
                    .FirstOrDefault();
            }

            return ndSyncStorage.SyncItems.GetTrackedItemsByPath(ItemRelativePath, UserId)
                .FirstOrDefault();
        }

        /// <summary>
        /// From GetPushActionStrategy ItemSyncInfo is already non-null, so the item-based lookup
        /// applies; the envelope-id and path lookups cover a null item.
        /// </summary>
        SyncItem GetParentContainerSyncItem(INdSyncStorage ndSyncStorage)
        {
            if (ItemSyncInfo != null)
            {
                return ndSyncStorage.SyncItems.GetParentContainerSyncItem(ItemSyncInfo);
            }

            if (!string.IsNullOrWhiteSpace(ActionInfo.ParentContainerEnvelopeId))
            {
                return ndSyncStorage.SyncItems.GetPushActionTargetParentContainer(ActionInfo);
            }

            return ndSyncStorage.SyncItems.GetParentContainerSyncItem(ItemRelativePath, UserId);
        }

        /// <summary>
        /// Tags the file with its envelope id in the EnvId alternate stream. If the stored write
        /// time matched the file before the stream was written, it is re-read afterwards, so a
        /// write time moved by the stream write is not later taken as a content edit; if it already
        /// differed, it is left as is so the real edit is still detected.
        /// </summary>
        void EnsureFileAlternateStreamIsPersisted(string fileFullPath)
        {
            if (alternateDataStreamManager.DoesItemWithSpecifiedAlternateStreamExist(fileFullPath, "EnvId", ItemSyncInfo.EnvelopeId))
            {
                return;
            }

            var hasLastWriteTimeChanged = !fileInfoHelper.GetLastWriteTimeUtc(fileFullPath).Equals(ItemSyncInfo.LastModifiedDateUtc);

            alternateDataStreamManager.CreateAltStream(fileFullPath, "EnvId", ItemSyncInfo.EnvelopeId);

            if (!hasLastWriteTimeChanged)
            {
                ItemSyncInfo.LastModifiedDateUtc = fileInfoHelper.GetLastWriteTimeUtc(fileFullPath);
            }
        }

        /// <summary>
        /// True only for an item unsynchronized because it exceeded the size limit whose file now
        /// fits the limit for the cabinet.
        /// </summary>
        bool CheckIfExceedingFileSizeDocumentBecomesAppropriateSize(string cabinetId)
        {
            return ItemSyncInfo.UnsyncReason == UnsyncReasonEntity.ExceedingMaxAllowedSize
                && ItemSyncInfo.IsSynchronized == false
                && environmentHelper.DoesFileSizeFitInNdWebSizeLimit(fileFullPath, cabinetId);
        }

        bool CheckIfParentContainerSyncListHasFreeSpace(INdSyncStorage ndSyncStorage)
        {
            return !synchronizationHelper.DoesContainerSyncedDocumentsCountExceedLimitation(parentContainerSyncItem, ndSyncStorage);
        }

        /// <summary>
        /// Asks the server to add this document to the parent's sync list; a failed call or a
        /// response without this envelope id leaves the item unchanged.
        /// </summary>
        void AddDocumentToSynchronizationList()
        {
            var addDocumentToSyncListResponse = ndSyncClient.CallRestSafely(client =>
            {
                return client.AddDocumentsToContainerSyncList(parentContainerSyncItem.EnvelopeId,
                    new[] { ItemSyncInfo.EnvelopeId });
            });

            if (!addDocumentToSyncListResponse.HasResult)
            {
                return;
            }

            var hasDocumentBeenSyncedSuccessfully = addDocumentToSyncListResponse.Result.AddedDocumentsIds?
                .Contains(ItemSyncInfo.EnvelopeId) == true;

            if (hasDocumentBeenSyncedSuccessfully)
            {
                ItemSyncInfo.IsSynchronized = true;
                ItemSyncInfo.IsLinked = parentContainerSyncItem.IsLinked;
                ItemSyncInfo.UnsyncReason = UnsyncReasonEntity.None;
                // Resetting the stored write time to default means the up-to-date skip check below
                // no longer matches the file's write time.
                ItemSyncInfo.LastModifiedDateUtc = default;
            }
        }

        /// <summary>
        /// Checks run in order and the first match sets the reason: an unchanged write time means
        /// up to date, then an unlinked item, then a synchronized item without an envelope id; None
        /// means the action proceeds.
        /// </summary>
        bool CheckIfActionShouldBeSkipped(out PushActionSkipReason skipReason)
        {
            skipReason = PushActionSkipReason.None;

            if (ItemSyncInfo.LastModifiedDateUtc.Equals(fileInfoHelper.GetLastWriteTimeUtc(fileFullPath)))
            {
                skipReason = PushActionSkipReason.DocumentIsUpToDate;
            }
            else if (!ItemSyncInfo.IsLinked)
            {
                skipReason = PushActionSkipReason.ItemNotLinkedWithServer;
            }
            else if (ItemSyncInfo.IsSynchronized && string.IsNullOrEmpty(ItemSyncInfo.EnvelopeId))
            {
                skipReason = PushActionSkipReason.ItemNotFoundOnFileSystem;
            }

            return skipReason != PushActionSkipReason.None;
        }

        /// <summary>
        /// Matches an item unsynced as zero-byte whose file size on disk is now above zero.
        /// </summary>
        bool CheckIfZeroByteFileGotContentAdded()
        {
            return ItemSyncInfo.UnsyncReason == UnsyncReasonEntity.ZeroByteFile
                && fileInfoHelper.GetFileSize(fileFullPath) > 0;
        }
    }
}
