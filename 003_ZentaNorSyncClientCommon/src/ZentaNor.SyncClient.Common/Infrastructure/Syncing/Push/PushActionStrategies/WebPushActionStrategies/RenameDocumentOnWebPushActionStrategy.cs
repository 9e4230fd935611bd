/*
 * Renames a synced document on the server and carries the new name to every local copy that shares
 * its envelope id. Initialize derives the server-side name (newNdName) from the new file name,
 * adjusting it for shortcuts and for names flagged as too long, so it must run before the other
 * methods. ExecutePushActionOnWeb normalizes the name, refuses the rename when the stored name is
 * shorter than the server's current one, and otherwise sends the request. HandleSuccessfulResult
 * updates the item, reloads all items with the same envelope, renames the sibling files and their
 * records, and saves once. HandleNotSuccessfulResult reverts the local file name and shows a
 * status-specific message.
 */
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.NDSyncStorageSynchronizer.Interfaces;
using ZentaNor.SyncClient.Common.Infrastructure.NDSyncStorageSynchronizer.Model;
using ZentaNor.SyncClient.Common.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies.WebPushActionStrategies
{
    public class RenameDocumentOnWebPushActionStrategy : WebPushActionStrategy<OperationResult<NdDocumentStat>>
    {
        private readonly INdSyncClient ndSyncClient;
        private readonly INdSyncFileSystemOperationHelper ndSyncFileSystemOperationHelper;
        private readonly IPathHelper pathHelper;
        private readonly ISyncItemRestorer syncItemRestorer;
        private readonly INotificationProvider notificationProvider;
        private readonly IActionLogger actionLogger;

        private readonly IRecentlySyncedDocumentsAdapter recentlySyncedDocumentsAdapter;
        private readonly ISynchronizationFactory<List<SyncItem>> synchronizationFactory;

        private SyncItem documentSyncItem;
        private string fileOldRelativePath;
        private string newFileName;
        private string localTooLongFileName;
        private string newNdName;
        private bool isShortcut;
        private INdSyncStorage ndSyncStorage;
        private bool itemHasTooLongName;
        private bool renamePermanently;
        private bool itemHasTruncatedName;
        private string fullLocalFileName;

        public RenameDocumentOnWebPushActionStrategy(INdSyncClient ndSyncClient,
            INdSyncFileSystemOperationHelper ndSyncFileSystemOperationHelper,
            IPathHelper pathHelper,
            ISyncItemRestorer syncItemRestorer,
            INotificationProvider notificationProvider,
            IActionLogger actionLogger,
            IRecentlySyncedDocumentsAdapter recentlySyncedDocumentsAdapter,
            ISynchronizationFactory<List<SyncItem>> synchronizationFactory)
        {
            this.ndSyncClient = ndSyncClient;
            this.ndSyncFileSystemOperationHelper = ndSyncFileSystemOperationHelper;
            this.pathHelper = pathHelper;
            this.syncItemRestorer = syncItemRestorer;
            this.notificationProvider = notificationProvider;
            this.actionLogger = actionLogger;

            this.recentlySyncedDocumentsAdapter = recentlySyncedDocumentsAdapter;
            this.synchronizationFactory = synchronizationFactory;
        }

        public RenameDocumentOnWebPushActionStrategy Initialize(SyncItem documentSyncItem, string newFileName, INdSyncStorage ndSyncStorage,
            string fullLocalFileName, bool itemHasTooLongName = false, string itemsTooLongName = "", bool renamePermanently = false)
        {
            this.itemHasTooLongName = itemHasTooLongName;
            this.documentSyncItem = documentSyncItem;
            this.newFileName = newFileName;
            this.ndSyncStorage = ndSyncStorage;
            this.renamePermanently = renamePermanently;
            this.fullLocalFileName = fullLocalFileName;

            isShortcut = this.documentSyncItem.IsShortcut;
            fileOldRelativePath = this.documentSyncItem.RelativePath;
            // The server name has no extension. For example, "Report.docx" gives "Report".
            newNdName = System.IO.Path.GetFileNameWithoutExtension(this.newFileName);
            localTooLongFileName = System.IO.Path.GetFileNameWithoutExtension(itemsTooLongName);

            if (isShortcut)
            {
                newNdName = System.IO.Path.GetFileNameWithoutExtension(newNdName);
                // A shortcut name given without an extension takes the extension of the stored
                // NdName. For example, "Report" with NdName "Report.docx" becomes "Report.docx".
                this.newFileName = System.IO.Path.GetExtension(newFileName).IsEmpty() ? newFileName + System.IO.Path.GetExtension(documentSyncItem.NdName) : newFileName;
            }

            if (itemHasTooLongName)
            {
                // When the item is flagged as too long, the server name comes from
                // itemsTooLongName without its extension. This overrides the earlier value.
                newNdName = localTooLongFileName;
            }

            return this;
        }

        public override OperationResult<NdDocumentStat> ExecutePushActionOnWeb(CancellationToken token = default(CancellationToken))
        {
            actionLogger.Log(ActionTextHelper.RenamingDocumentOnServerStartedFormat, fileOldRelativePath, newFileName);

            // The name is captured before normalization. This captured value is what the
            // RenameItem request sends.
            var newLocalFileName = newNdName;
            var ndValidName = LongPathHelper.GetValidItemName(System.IO.Path.GetFileNameWithoutExtension(newNdName), true);

            // When normalization changes the name, the normalized value is kept for the success
            // handler. The too-long flag is cleared, and the item is marked as truncated.
            if (newNdName != ndValidName)
            {
                newNdName = ndValidName;
                itemHasTooLongName = false;
                itemHasTruncatedName = true;
            }

            var docInfo = ndSyncClient.CallRestSafely(client => client.GetDocumentInfo(documentSyncItem.EnvelopeId, true));
            // Example: NdName "Plan.docx" gives "Plan" (4 chars), and the server name "Plan for
            // the year" has 17 chars. Without renamePermanently, the method returns
            // TooLongNameRestricted and no rename request is sent. A null NdName skips this check.
            if (docInfo.HasResult && documentSyncItem.NdName != null && System.IO.Path.GetFileNameWithoutExtension(documentSyncItem.NdName).Length < docInfo.Result.DocInfo.Name.Length && !renamePermanently)
            {
                return new OperationResult<NdDocumentStat>(docInfo, null)
                {
                    Status = ZentaNor.Rest.Contracts.Enums.OperationStatus.TooLongNameRestricted,
                };
            }

            return ndSyncClient.CallRestSafely(client => client.RenameItem(documentSyncItem.EnvelopeId, newLocalFileName, true));
        }

        public override void HandleSuccessfulResult(OperationResult<NdDocumentStat> renameDocumentSuccessfulResult, CancellationToken token = default(CancellationToken))
        {
            actionLogger.Log(ActionTextHelper.RenamingDocumentOnServerSucceededFormat, fileOldRelativePath, newFileName);

            var result = renameDocumentSuccessfulResult.Result;
            var fileNameOnWeb = newNdName + System.IO.Path.GetExtension(documentSyncItem.NdName);
            // The base name comes from fullLocalFileName when long paths are supported, and from
            // newFileName otherwise. The NdName extension is appended only when the item is not a
            // shortcut. This name is used for the sibling copies in the loop below.
            var newLocalFileName = System.IO.Path.GetFileNameWithoutExtension(pathHelper.AreLongPathsSupported() ? fullLocalFileName : newFileName) +
                (!isShortcut ? System.IO.Path.GetExtension(documentSyncItem.NdName) : string.Empty);

            documentSyncItem.LocalName = fullLocalFileName;
            documentSyncItem.NdName = fileNameOnWeb;
            documentSyncItem.SyncMod = result.SyncMod;
            documentSyncItem.Identifier = result.Id;
            documentSyncItem.ModificationSource = ModificationSourceEntity.PushSync;
            documentSyncItem.ItemHasTooLongName = itemHasTooLongName;

            // One timestamp is shared by this item and every sibling updated in the loop.
            var updateDate = DateTime.UtcNow;
            documentSyncItem.LastUpdatedDateUtc = updateDate;

            // The comparison ignores case, so a change in letter case alone does not trigger a
            // file rename.
            if (!newFileName.Equals(fullLocalFileName, StringComparison.OrdinalIgnoreCase))
            {
                var localDocumentSyncItem = documentSyncItem;
                // Despite its name, this variable holds the full file-system path of the item's
                // folder.
                var relativeFolderPathOnWeb = pathHelper.GetFileSystemFullPath(localDocumentSyncItem.LocalPath);
                var previousFileFullPath = System.IO.Path.Combine(relativeFolderPathOnWeb, fullLocalFileName);
                try
                {
                    // The newFileName path is passed first and the fullLocalFileName path second.
                    // This is the same order as the per-copy rename below, which passes the
                    // current path and then the new path.
                    ndSyncFileSystemOperationHelper.RenameItem(System.IO.Path.Combine(relativeFolderPathOnWeb, newFileName), previousFileFullPath, true, true);
                }
                catch
                {
                }
            }

            // The query loads every item with this user and envelope id, including the triggering
            // document, under RefreshMode.StoreWins. The triggering document is filtered out in
            // the loop.
            var synchronizationFunctionModel = new SynchronizationFunctionModel<List<SyncItem>>().InitModel(
                                           ndSyncStorage,
                                           typeof(SyncItem),
                                           () => ndSyncStorage.SyncItems.Where((document) => document.UserId == documentSyncItem.UserId && document.EnvelopeId == documentSyncItem.EnvelopeId).ToList(),
                                           System.Data.Entity.Core.Objects.RefreshMode.StoreWins
                                       );

            var documentsWithSameEnvelopeIds = synchronizationFactory.CreateSynchronizationFunction(synchronizationFunctionModel).GetFunction();

            foreach (var syncItem in documentsWithSameEnvelopeIds.Where((document) => document.Key != documentSyncItem.Key))
            {
                // Each copy gets a name built by GetFileOrShortcutName, based on whether that copy
                // is a shortcut.
                var newFileNameWithExtension = pathHelper.GetFileOrShortcutName(newLocalFileName, syncItem.IsShortcut);
                var previousSyncItemFullPath = pathHelper.GetFileSystemFullPath(syncItem.LocalPath, newFileNameWithExtension);

                // When the new path would be too long, a warning is shown and the copy is skipped.
                // Its file and record keep the old name.
                if (pathHelper.CheckIfItemPathIsTooLong(previousSyncItemFullPath, true))
                {
                    var trimmingMessage = string.Format(
                        Resources.TooLongPathToRenamedFileMessageFormat,
                        syncItem.LocalName,
                        syncItem.LocalPath,
                        newFileNameWithExtension);

                    notificationProvider.ShowWarningBalloonMessageForItem(syncItem.LocalName, trimmingMessage, false);
                    continue;
                }

                // The file is renamed on disk before the record fields are changed.
                ndSyncFileSystemOperationHelper.RenameItem(pathHelper.GetFileSystemFullPath(syncItem.RelativePath), previousSyncItemFullPath, true, true);

                syncItem.LocalName = newFileNameWithExtension;
                syncItem.NdName = fileNameOnWeb;
                syncItem.SyncMod = result.SyncMod;
                syncItem.ModificationSource = ModificationSourceEntity.PushSync;
                syncItem.LastUpdatedDateUtc = updateDate;
            }

            // A single SaveChanges after the loop commits the record changes made in this method.
            ndSyncStorage.SaveChanges();

            // The recent-documents list receives the first copy that is not a shortcut. If every
            // match is a shortcut, FirstOrDefault passes null.
            recentlySyncedDocumentsAdapter.RenameDocument(documentsWithSameEnvelopeIds.FirstOrDefault((document) => !document.IsShortcut));

            ShouldItemOverlayIconBeUpdated = true;
        }

        public override void HandleNotSuccessfulResult(OperationResult<NdDocumentStat> notSuccessfulResult, CancellationToken token = default(CancellationToken))
        {
            actionLogger.Log(ActionTextHelper.RenamingDocumentOnServerFailedFormat, fileOldRelativePath, newFileName);
            // With renamePermanently, the name to revert is the normalized base name plus the
            // original extension. Otherwise, newFileName is passed unchanged.
            syncItemRestorer.RevertFileName(documentSyncItem, renamePermanently ?
                LongPathHelper.GetValidItemName(System.IO.Path.GetFileNameWithoutExtension(newFileName), true) + System.IO.Path.GetExtension(newFileName) : newFileName);

            // The name is read after RevertFileName, so the messages below use the item's
            // LocalName as it is after the revert.
            var itemName = documentSyncItem.LocalName;
            switch (notSuccessfulResult.Status)
            {
                case ZentaNor.Rest.Contracts.Enums.OperationStatus.AccessDenied:
                    {
                        notificationProvider.ShowWarningBalloonMessageForItem(itemName, Resources.DoNotHaveRightMessage, false);
                        break;
                    }
                case ZentaNor.Rest.Contracts.Enums.OperationStatus.DocumentLitigationHeld:
                    {
                        notificationProvider.ShowWarningBalloonMessageForItem(itemName, Resources.RenameLitigationHoldFailMessage, false);
                        break;
                    }
                case ZentaNor.Rest.Contracts.Enums.OperationStatus.TooLongNameRestricted:
                    {
                        // The resource string is formatted with no arguments.
                        notificationProvider.ShowWarningBalloonMessageForItem(documentSyncItem.LocalName, string.Format(Resources.RenameDocumentTooLongNameRestrictedMessageFormat, Array.Empty<object>()), false);
                        break;
                    }
                default:
                    {
                        // Any unlisted status falls through to a generic error that includes the
                        // item's relative path.
                        notificationProvider.ShowErrorBalloonMessageForItem(itemName, string.Format(Resources.RenameDocumentOnServerFailedMessageFormat, documentSyncItem.RelativePath), false);
                        break;
                    }
            }
        }
    }
}
