/*
 * Applies a pulled rename command to every local sync item tied to the command's target, covering
 * both document items and shortcut items. It loads those items, skips when none exist or when all
 * already carry the new name at an equal or newer SyncMod, and works out a local file name,
 * truncated when the path would be too long. It then renames files on disk where needed and
 * updates each item's names and SyncMod. Database changes are saved in a finally block even if a
 * rename throws. Afterwards the recently-synced list is updated, and shortcut targets are
 * repointed if the extension changed.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Core.Objects;
using System.Linq;
using System.IO;
using Microsoft.Practices.Unity;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.DbSetExtensions;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.NDSyncStorageSynchronizer.Interfaces;
using ZentaNor.SyncClient.Common.Infrastructure.NDSyncStorageSynchronizer;
using ZentaNor.SyncClient.Common.Infrastructure.NDSyncStorageSynchronizer.Model;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Models;
using PullActionSkipReason = ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Models.PullActionSkipReason;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Actions
{
    public class RenameDocumentPullAction : DocumentPullActionBase
    {
        private readonly IPathHelper pathHelper;
        private readonly INdSyncFileSystemOperationHelper ndSyncFileSystemOperationHelper;
        private readonly IRecentlySyncedDocumentsAdapter recentlySyncedDocumentsAdapter;
        private readonly ISynchronizationFactory<List<SyncItem>> synchronizationFactory;

        public RenameDocumentPullAction(
            IUnityContainer unityContainer,
            IActionLogger actionLogger,
            IExceptionLogger exceptionLogger,
            IPathHelper pathHelper,
            INdSyncFileSystemOperationHelper ndSyncFileSystemOperationHelper,
            IRecentlySyncedDocumentsAdapter recentlySyncedDocumentsAdapter,
            ISynchronizationFactory<List<SyncItem>> synchronizationFactory)
            : base(unityContainer, actionLogger, exceptionLogger)
        {
            this.pathHelper = pathHelper;
            this.ndSyncFileSystemOperationHelper = ndSyncFileSystemOperationHelper;
            this.recentlySyncedDocumentsAdapter = recentlySyncedDocumentsAdapter;
            this.synchronizationFactory = synchronizationFactory;
        }

        public override PullActionType Type => PullActionType.Rename;

        protected override void ExecutePullAction(INdSyncStorage ndSyncStorage)
        {
            // The model pairs the storage with a loader for the command's target items and passes
            // RefreshMode.StoreWins, so a refresh favors database values over local entity state;
            // the factory wraps it and GetFunction yields the loaded list.
            var synchronizationFunctionModel = new SynchronizationFunctionModel<List<SyncItem>>()
                .InitModel(
                    ndSyncStorage,
                    typeof(SyncItem),
                    () => ndSyncStorage.SyncItems.GetChangeCommandTargetSyncItems(ChangeCommand).ToList(),
                    RefreshMode.StoreWins);

            var documentSyncItemsWithChangeCommandEnvelopeId =
                synchronizationFactory.CreateSynchronizationFunction(synchronizationFunctionModel).GetFunction();

            // No matching items means nothing to rename locally, so the action records a skip
            // reason and nothing is saved.
            if (!documentSyncItemsWithChangeCommandEnvelopeId.Any())
            {
                SkipReason = PullActionSkipReason.ItemNotFoundInDatabase;
                return;
            }

            var newNdName = ChangeCommand.Name;

            // The skip applies only when every item matches both conditions; e.g. items at SyncMod
            // 5 and 7 with the new name and a command at SyncMod 6 do not skip, because the item
            // at 5 is older.
            if (documentSyncItemsWithChangeCommandEnvelopeId.All(documentSyncItem =>
                documentSyncItem.SyncMod >= ChangeCommand.SyncMod &&
                string.Equals(documentSyncItem.NdName, newNdName, StringComparison.OrdinalIgnoreCase)))
            {
                SkipReason = PullActionSkipReason.ItemNameNotChanged;
                return;
            }

            // The first item's folder is the base for choosing the local name; each item's own
            // folder is used later when building real paths.
            var documentSyncItemRelativeLocalPath =
                documentSyncItemsWithChangeCommandEnvelopeId.First().LocalPath;

            var documentFullLocalDestinationPath = pathHelper.GetFileSystemFullPath(
                    documentSyncItemRelativeLocalPath);

            // When the name would make the path too long, the file on disk gets a truncated name
            // while the stored NdName keeps the full server name, restored below.
            var renameDocumentLocalFile =
                pathHelper.CheckIfItemPathIsTooLongWithSupportedLongPaths(newNdName, true);

            var originalItemNdName = string.Empty;

            if (renameDocumentLocalFile)
            {
                var truncatedItemNdName = pathHelper.GetTruncatedName(
                    newNdName,
                    ChangeCommand.ItemIdentifier,
                    true);

                originalItemNdName = newNdName;
                newNdName = pathHelper.GetFileSystemName(truncatedItemNdName, documentFullLocalDestinationPath);
            }

            // The comparison uses the name in its local form, so it reflects the extension of the
            // file that will exist on disk.
            var documentExtensionChanged = HasDocumentExtensionChanged(
                documentSyncItemsWithChangeCommandEnvelopeId.First().NdName, newNdName);

            var initialLocalFileName = pathHelper.GetFileSystemName(newNdName, documentFullLocalDestinationPath);

            // From here newNdName is the full server name for the NdName column, while
            // initialLocalFileName keeps the on-disk form.
            newNdName = renameDocumentLocalFile
                ? originalItemNdName
                : newNdName;

            // For each item this precomputes the desired name (adjusted for shortcut or file), the
            // unique name the folder would give it, and the old full path; all of this is done
            // before any file is renamed.
            var documentSyncItemsWithChangeCommandEnvelopeIdWithAdditionalProperties =
                documentSyncItemsWithChangeCommandEnvelopeId
                    .Select(documentSyncItem =>
                    {
                        string documentOldFullPath;
                        string documentNewFullPathWithUniqueName;

                        var fileInitialLocalName = pathHelper
                            .GetFileOrShortcutName(initialLocalFileName, documentSyncItem.IsShortcut);

                        GetAllPathsForRenameDocumentInfo(
                            documentSyncItem, fileInitialLocalName, out documentOldFullPath, out documentNewFullPathWithUniqueName);

                        return new
                        {
                            SyncItemInfo = documentSyncItem,
                            DocumentFileNewInitialLocalName = fileInitialLocalName,
                            DocumentFileNewUniqueLocalName = Path.GetFileName(documentNewFullPathWithUniqueName),
                            OldFullPath = documentOldFullPath,
                        };
                    })
                    .ToList();

            // The stored SyncMod never goes down; e.g. a command at 6 with items at 4 and 9 gives
            // 9.
            var newSyncMod = Math.Max(
                ChangeCommand.SyncMod,
                documentSyncItemsWithChangeCommandEnvelopeId.Max(documentSyncItem => documentSyncItem.SyncMod));

            var hasFilesToRename = false;

            try
            {
                // All items updated by this command share one timestamp.
                var utcDateTimeNow = DateTime.UtcNow;

                foreach (var documentSyncItemWithModifiedProperties
                    in documentSyncItemsWithChangeCommandEnvelopeIdWithAdditionalProperties)
                {
                    // The file is renamed on disk only when the name changed and its current name
                    // is neither the desired name nor its unique variant; otherwise only the
                    // database fields change.
                    if (CheckIfSyncedDocumentFileShouldBeRenamed(
                        documentSyncItemWithModifiedProperties.SyncItemInfo,
                        newNdName,
                        documentSyncItemWithModifiedProperties.DocumentFileNewInitialLocalName,
                        documentSyncItemWithModifiedProperties.DocumentFileNewUniqueLocalName))
                    {
                        // RenameFile looks up a unique path again at rename time, so the result
                        // can differ from the precomputed one if an earlier iteration took that
                        // name; LocalName is therefore taken from the actual result.
                        var newFullFilePath = RenameFile(
                            documentSyncItemWithModifiedProperties.OldFullPath,
                            documentSyncItemWithModifiedProperties.DocumentFileNewInitialLocalName);

                        documentSyncItemWithModifiedProperties.SyncItemInfo.LocalName = Path.GetFileName(newFullFilePath);

                        hasFilesToRename = true;
                    }

                    documentSyncItemWithModifiedProperties.SyncItemInfo.NdName = newNdName;
                    documentSyncItemWithModifiedProperties.SyncItemInfo.SyncMod = newSyncMod;
                    documentSyncItemWithModifiedProperties.SyncItemInfo.ModificationSource = ModificationSourceEntity.PullSync;
                    documentSyncItemWithModifiedProperties.SyncItemInfo.LastUpdatedDateUtc = utcDateTimeNow;

                    // Records whether the truncated local name was used, so the item is marked
                    // when its local name differs from the server name for length reasons.
                    documentSyncItemWithModifiedProperties.SyncItemInfo.ItemHasTooLongName = renameDocumentLocalFile;
                }
            }
            finally
            {
                // Saving in finally persists items already updated, including those whose file was
                // renamed, even when a later rename throws; the exception still propagates.
                ndSyncStorage.SaveChanges();
            }

            if (hasFilesToRename)
            {
                // This passes the first non-shortcut item, which is null when all matched items
                // are shortcuts.
                recentlySyncedDocumentsAdapter.RenameDocument(
                    documentSyncItemsWithChangeCommandEnvelopeId.FirstOrDefault(document => !document.IsShortcut));
            }

            // Shortcuts are repointed only after the database save, once the document's new name
            // is stored.
            if (documentExtensionChanged)
            {
                ChangeShortcutsTargetPath(documentSyncItemsWithChangeCommandEnvelopeId);
            }
        }

        private bool HasDocumentExtensionChanged(string localDocumentNdName, string newNdName)
        {
            // Path.GetExtension returns an empty string when there is no extension, so adding or
            // removing one counts as a change, while ".PDF" versus ".pdf" does not.
            return !string.Equals(Path.GetExtension(localDocumentNdName), Path.GetExtension(newNdName),
                StringComparison.OrdinalIgnoreCase);
        }

        private void GetAllPathsForRenameDocumentInfo(SyncItem documentSyncItem, string fileNewInitialLocalName, out string documentOldFullPath, out string documentNewFullPathWithUniqueName)
        {
            var documentFullLocalDestinationPath = pathHelper.GetFileSystemFullPath(
                documentSyncItem.LocalPath);

            // The old path is the item's current folder plus its current LocalName; the new path
            // is a unique path in that same folder for the desired name.
            documentOldFullPath = Path.Combine(
                documentFullLocalDestinationPath,
                documentSyncItem.LocalName);

            documentNewFullPathWithUniqueName = ndSyncFileSystemOperationHelper
                .GetUniqueFullPathToFile(documentFullLocalDestinationPath, fileNewInitialLocalName);
        }

        private bool CheckIfSyncedDocumentFileShouldBeRenamed(
            SyncItem documentSyncItem,
            string documentNewNdName,
            string documentFileNewLocalName,
            string documentFileNewUniqueLocalName)
        {
            var documentOldLocalName = documentSyncItem.LocalName;

            // The NdName check is ordinal and case-sensitive but the local name checks ignore
            // case, so a server rename from "report.docx" to "Report.docx" updates NdName without
            // touching the file.
            return documentSyncItem.NdName != documentNewNdName &&
                   !string.Equals(documentOldLocalName, documentFileNewLocalName, StringComparison.OrdinalIgnoreCase) &&
                   !string.Equals(documentOldLocalName, documentFileNewUniqueLocalName, StringComparison.OrdinalIgnoreCase);
        }

        private string RenameFile(string fileOldFullPath, string fileInitialLocalName)
        {
            var uniqueNewFileFullPath = ndSyncFileSystemOperationHelper
                .GetUniqueFullPathToFile(Path.GetDirectoryName(fileOldFullPath), fileInitialLocalName);

            ndSyncFileSystemOperationHelper.RenameItem(fileOldFullPath, uniqueNewFileFullPath, true, true);

            return uniqueNewFileFullPath;
        }

        private void ChangeShortcutsTargetPath(IEnumerable<SyncItem> documentSyncItemsWithChangeCommandEnvelopeId)
        {
            // Shortcuts need a document to point at; without a non-shortcut item they are left
            // unchanged.
            var document = documentSyncItemsWithChangeCommandEnvelopeId.FirstOrDefault(i => !i.IsShortcut);
            if (document == null)
                return;
            var targetPath = pathHelper.GetFileSystemFullPath(document.RelativePath);
            foreach (var shortcut in documentSyncItemsWithChangeCommandEnvelopeId.Where(i => i.IsShortcut))
            {
                ndSyncFileSystemOperationHelper.ChangeShortcutTargetPath(shortcut, targetPath);
            }
        }
    }
}
