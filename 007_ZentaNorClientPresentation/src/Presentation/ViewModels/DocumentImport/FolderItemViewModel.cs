/*
 * Represents a folder in a document import tree, whose progress and status are aggregated from its
 * children. Children report progress changes through AcknowledgeChildProgressChange, which weighs
 * each child's percentage by its share of the folder's total size and counts failed and completed
 * files. It then chooses the folder's upload state and passes the change upward through
 * NotifyProgressChanged. SetState always rebuilds the status text from the state and these
 * counters, and a Canceling status message marks every descendant as uploaded with errors.
 */
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.DocumentImport.Contracts.Enumerations;

namespace ZentaNor.Client.Presentation.ViewModels.DocumentImport
{
    public class FolderItemViewModel : DocumentImportItemViewModel
    {
        /// <summary>
        /// Files finished without failure. The count only grows from reports that carry no
        /// failures, and it appears in the uploading and error status texts.
        /// </summary>
        private int uploadedFilesCount;

        public override bool IsFolder => true;

        protected override BitmapSource CreateImage()
        {
            return NdImageProvider.GetImage(StorageItemType.Folder);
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
                    Status = string.Format(Resources.FolderItemsCountFormat, FilesCount);
                    break;
                case DocumentImportItemState.PendingUpload:
                    Status = string.Format(Resources.PendingForUploadStatusFormat, FilesCount);
                    break;
                case DocumentImportItemState.Uploading:
                    Status = string.Format(Resources.UploadingMultipleItemsStatusFormat, uploadedFilesCount, FilesCount);
                    break;
                case DocumentImportItemState.Uploaded:
                    Status = string.Format(Resources.UploadedStatusFormat, FilesCount);
                    break;
                case DocumentImportItemState.ValidationError:
                    // Only these two error codes set a text. Any other code leaves the previous
                    // Status in place.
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
                    Status = Resources.ImportChildItemSubFoldersLimitationError;
                    break;
                case DocumentImportItemState.UploadingWithError:
                case DocumentImportItemState.UploadedWithErrors:
                    // Both error states share one text built from the uploaded, total and failed
                    // file counts.
                    Status = string.Format(Resources.FaiedToUpoadStatusFormat, uploadedFilesCount, FilesCount,
                                           FailedFilesCount);
                    break;
            }
        }

        public override void AcknowledgeChildProgressChange(decimal oldProgress, decimal currentProgress,
                                                            int newFailuresCount, int completedFilesCount,
                                                            DocumentImportItemViewModel item)
        {
            decimal oldProgressInternal, newProgressInternal;
            // The lock keeps concurrent child reports from interleaving their updates to Progress
            // and the counters. State changes and notification happen after the lock is released,
            // using the captured values.
            lock (progressSyncObject)
            {
                oldProgressInternal = Progress;
                // Only the change in the child's weighted share is added. For example, a 250-byte
                // child of a 1000-byte folder moving from 40 to 80 adds 250*80/1000 - 250*40/1000
                // = 20 - 10 = 10 points.
                Progress += TransformChildProgress(currentProgress, item.TotalSize) -
                            TransformChildProgress(oldProgress, item.TotalSize);
                // Summed child contributions are clamped so the folder never reports more than
                // 100.
                if (Progress > 100)
                {
                    Progress = 100;
                }
                newProgressInternal = Progress;
                FailedFilesCount += newFailuresCount;
                if (newFailuresCount == 0)
                {
                    uploadedFilesCount += completedFilesCount;
                }
                // Once every file is either uploaded or failed, progress is forced to 100 even if
                // the weighted sum falls short. For example, 2 uploaded plus 1 failed out of 3
                // files gives 100.
                if (uploadedFilesCount + FailedFilesCount == FilesCount)
                {
                    Progress = 100;
                    newProgressInternal = Progress;
                }
            }
            // Reaching 100 selects a final state and any positive value an in-progress state. At
            // zero the state is left unchanged.
            if (newProgressInternal == 100)
            {
                SetState(FailedFilesCount > 0
                             ? DocumentImportItemState.UploadedWithErrors
                             : DocumentImportItemState.Uploaded);
            }
            else if (newProgressInternal > 0)
            {
                SetState(FailedFilesCount > 0
                             ? DocumentImportItemState.UploadingWithError
                             : DocumentImportItemState.Uploading);
            }
            // The parent's own before and after values are forwarded, not the child's, together
            // with the child's failure and completion counts.
            NotifyProgressChanged(oldProgressInternal, newProgressInternal, newFailuresCount, completedFilesCount);
        }

        public override void OnStatusMessage(DocumentImportStatusMessage message)
        {
            if (message.Status == DocumentImportProgressStatus.Canceling)
            {
                // Canceling marks every descendant as failed, while the folder's own state is left
                // as it is.
                SetChildrenToFailedState(Children);
            }
        }

        private void SetChildrenToFailedState(IEnumerable<DocumentImportItemViewModel> items)
        {
            foreach (var item in items)
            {
                // The recursion is depth first, so a child's descendants are set before the child
                // itself.
                SetChildrenToFailedState(item.Children);
                item.SetState(DocumentImportItemState.UploadedWithErrors);
            }
        }

        private decimal TransformChildProgress(decimal childProgress, long childSize)
        {
            // With a zero total size, children contribute nothing, which also avoids a division by
            // zero.
            if (TotalSize != 0)
            {
                return childSize * childProgress / TotalSize;
            }
            else
            {
                return 0;
            }
        }
    }
}
