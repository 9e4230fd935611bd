/*
 * Represents a top-level import item in the simplified import view, which shows only its info and
 * validation states and ignores progress and status messages. During validation it walks the
 * folder tree and records invalid folders in itemsWithError, keyed by the topmost invalid folder
 * on each path, with nested invalid folders listed under that key. GetInvalidItems flattens this
 * map. DeleteInvalidItems removes the recorded folders from their parents, subtracts their counts
 * and sizes from every ancestor, revalidates the parent and may remove folders left empty. It
 * returns true when the root item itself would have to go.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Presentation.Extensions;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.DocumentImport.Contracts.Enumerations;
using ZentaNor.DocumentImport.Contracts.Interfaces;
using ZentaNor.DocumentImport.Contracts.Models;

namespace ZentaNor.Client.Presentation.ViewModels.DocumentImport
{
    public class SimplifiedRootItemViewModel : DocumentImportItemViewModel
    {
        private readonly IFileInfoHelper fileInfoHelper;
        private readonly IExceptionLogger exceptionLogger;
        private readonly IImportSessionManager importSessionManager;
        /// <summary>
        /// Keys are the topmost invalid folders, and each value lists the invalid folders beneath
        /// that key. A key can be Model itself when the root is invalid.
        /// </summary>
        private readonly Dictionary<ImportSessionItem, List<ImportSessionItem>> itemsWithError;

        public SimplifiedRootItemViewModel(IFileInfoHelper fileInfoHelper,
                                           IExceptionLogger exceptionLogger,
                                           IImportSessionManager importSessionManager)
        {
            this.fileInfoHelper = fileInfoHelper;
            this.exceptionLogger = exceptionLogger;
            this.importSessionManager = importSessionManager;
            itemsWithError = new Dictionary<ImportSessionItem, List<ImportSessionItem>>();
        }

        public override bool IsFolder => Model?.IsFolder ?? false;

        protected override BitmapSource CreateImage()
        {
            return IsFolder
                       ? NdImageProvider.GetImage(StorageItemType.Folder)
                       : ExtensionImageProvider.GetImage(fileInfoHelper.GetFileExtension(FullPath));
        }

        public override void SetState(DocumentImportItemState newState)
        {
            State = newState;
            InvalidateStatus();
        }

        public override void InvalidateStatus()
        {
            switch (State)
            {
                case DocumentImportItemState.ShowingInfo:
                    // A folder shows its file count, while a file shows its size.
                    Status = Model.IsFolder ? string.Format(Resources.FolderItemsCountFormat, FilesCount) : TotalSize.ToFileSize();
                    break;
                case DocumentImportItemState.ValidationError:
                    switch (Model.ErrorCode)
                    {
                        case ErrorCode.TooManySubfolders:
                            Status = Resources.ImportSubFoldersLimitationError;
                            break;
                        case ErrorCode.EmptyFolder:
                            Status = Resources.ImportEmptyFolderError;
                            break;
                    }
                    break;
                case DocumentImportItemState.ChildItemsValidationError:
                    Status = Resources.SimplifiedImportChildItemSubFoldersLimitationError;
                    break;
            }
        }

        protected override DocumentImportItemState CheckChildItemsValidation(DocumentImportItemState noErrorsState)
        {
            // When the root itself is invalid it is registered as the top key, so invalid
            // descendants are listed under it instead of getting keys of their own.
            var topItemWithError = noErrorsState == DocumentImportItemState.ValidationError ? Model : null;
            if (topItemWithError != null)
            {
                itemsWithError.Add(topItemWithError, new List<ImportSessionItem>());
            }
            // Any invalid descendant folder turns the result into ChildItemsValidationError, even
            // when the root was already in ValidationError.
            if (TraverseChildFoldersForError(Model.ChildItems, topItemWithError))
            {
                return DocumentImportItemState.ChildItemsValidationError;
            }
            return noErrorsState;
        }

        private bool TraverseChildFoldersForError(List<ImportSessionItem> items, ImportSessionItem topItemWithError)
        {
            if (items == null || !items.Any())
            {
                return false;
            }
            bool res = false;
            // Only non-null folders are visited, and files inside folders are ignored.
            foreach (var item in items.Where(item => item != null && item.IsFolder))
            {
                // A copy is taken per item so that one sibling's new top does not carry over to
                // the next sibling.
                var itemTopWithError = topItemWithError;
                if (item.State == ImportSessionItemState.InvalidItem)
                {
                    res = true;
                    if (itemTopWithError == null)
                    {
                        itemTopWithError = item;
                        itemsWithError.Add(item, new List<ImportSessionItem>());
                    }
                    else
                    {
                        itemsWithError[itemTopWithError].Add(item);
                    }
                }
                // The walk continues into every folder, valid or not. For example, invalid A
                // containing invalid B gives the key A with the list [B].
                res |= TraverseChildFoldersForError(item.ChildItems, itemTopWithError);
            }
            return res;
        }

        /// <summary>
        /// Progress reports are ignored because this item shows no upload progress.
        /// </summary>
        public override void AcknowledgeChildProgressChange(decimal oldProgress, decimal currentProgress,
            int newFailuresCount, int completedFilesCount,
            DocumentImportItemViewModel item)
        {
        }

        /// <summary>
        /// Status messages are ignored as well.
        /// </summary>
        public override void OnStatusMessage(DocumentImportStatusMessage message)
        {
        }

        public List<ImportSessionItem> GetInvalidItems()
        {
            // Each key is followed by the invalid folders recorded under it.
            return itemsWithError
                   .SelectMany(keyValuePair => new[] {keyValuePair.Key}.Concat(keyValuePair.Value))
                   .ToList();
        }

        public bool DeleteInvalidItems(bool deleteEmptiedFolders)
        {
            // If the root itself is the first recorded key, the whole item must go, which is
            // reported as true.
            if (itemsWithError.FirstOrDefault().Key == Model)
            {
                return true;
            }
            // The keys are copied and the map is cleared first, because DeleteItem may add parents
            // that became empty as new keys.
            var importSessionItems = itemsWithError.Keys.ToList();
            itemsWithError.Clear();
            foreach (var itemWithError in importSessionItems)
            {
                // Processing stops at the first deletion that reaches the root, and the remaining
                // keys are not handled.
                if (DeleteItem(itemWithError, deleteEmptiedFolders))
                {
                    return true;
                }
            }
            // If the only folder left recorded is the root, the item shows its own validation
            // error.
            if (itemsWithError.Count == 1)
            {
                if (itemsWithError.First().Key == Model)
                {
                    SetState(DocumentImportItemState.ValidationError);
                    return false;
                }
            }
            // Other recorded folders mean child errors remain, and an empty map returns the item
            // to plain info.
            if (itemsWithError.Count > 0)
            {
                SetState(DocumentImportItemState.ChildItemsValidationError);
            }
            else
            {
                SetState(DocumentImportItemState.ShowingInfo);
            }
            return false;
        }

        private bool DeleteItem(ImportSessionItem item, bool deleteEmptiedFolders)
        {
            // An item without a parent is the tree's root, so deleting it means the root goes.
            if (item.Parent == null)
            {
                return true;
            }
            // Nothing happens if the item is no longer among its parent's children.
            if (item.Parent.ChildItems.Remove(item))
            {
                UpdateSubTreePropertiesOnDeletion(item, item.Parent);
                // The parent is revalidated first, because the check below reads the state this
                // call leaves on it.
                importSessionManager.ValidateOnChildRemoval(item.Parent);
                if (item.Parent.State == ImportSessionItemState.InvalidItem && item.Parent.ErrorCode == ErrorCode.EmptyFolder)
                {
                    if (deleteEmptiedFolders)
                    {
                        var currentItem = item;
                        var parentFolder = currentItem.Parent;
                        // The loop climbs while the candidate folder has no parent or all of its
                        // parent's children equal currentItem, which is also true for an empty
                        // list. Reaching the top returns true, and otherwise DeleteItem is called
                        // on the folder where the loop stopped.
                        while (parentFolder != null && (parentFolder.Parent == null || parentFolder.Parent.ChildItems.All(i => i == currentItem)))
                        {
                            currentItem = parentFolder;
                            parentFolder = currentItem.Parent;
                        }
                        if (parentFolder == null)
                        {
                            return true;
                        }
                        return DeleteItem(parentFolder, true);
                    }
                    else
                    {
                        // Without the option, the emptied parent is recorded as a new invalid key
                        // and later drives the item's state.
                        itemsWithError.Add(item.Parent, new List<ImportSessionItem>());
                    }
                }
            }
            return false;
        }

        private void UpdateSubTreePropertiesOnDeletion(ImportSessionItem deletedItem, ImportSessionItem parent)
        {
            if (parent == null)
            {
                return;
            }
            // The deleted subtree's totals are subtracted from each ancestor up to the top. For
            // example, removing a folder with 5 files and 2 MB lowers the parent, grandparent and
            // so on by 5 files and 2 MB each.
            parent.TotalItemsCount -= deletedItem.TotalItemsCount;
            parent.FilesCount -= deletedItem.FilesCount;
            parent.TotalSize -= deletedItem.TotalSize;
            parent.ValidContentTotalSize -= deletedItem.ValidContentTotalSize;
            UpdateSubTreePropertiesOnDeletion(deletedItem, parent.Parent);
        }
    }
}
