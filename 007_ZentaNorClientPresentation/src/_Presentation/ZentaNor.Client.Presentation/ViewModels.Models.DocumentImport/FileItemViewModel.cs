/*
 * Drives one file entry, as opposed to a folder, in the document import list, and takes its icon
 * from the file's extension. OnStatusMessage turns upload status messages into SetState calls and
 * progress updates. SetState records the new state and fills progress to 100 for finished states,
 * reporting the change through NotifyProgressChanged. It then calls InvalidateStatus to rewrite
 * the Status text. Progress is read and written under progressSyncObject, while the notification
 * is raised after the lock is released.
 */
namespace ZentaNor.Client.Presentation.ViewModels.DocumentImport
{
  using System;
  using System.Windows.Media.Imaging;
  using ZentaNor.Client.Common.Contracts.Enums;
  using ZentaNor.Client.Common.Contracts.Interfaces;
  using ZentaNor.Client.Common.Contracts.Models.Messages;
  using ZentaNor.Client.Presentation.Extensions;
  using ZentaNor.Client.Presentation.Properties;
  using ZentaNor.Client.Presentation.Tools;

  /// <summary>
  ///   Represent is a content which is not a folder.
  /// </summary>
  public class FileItemViewModel : DocumentImportItemViewModel
  {
    private readonly IFileInfoHelper fileInfoHelper;

    public FileItemViewModel(IFileInfoHelper fileInfoHelper)
    {
      this.fileInfoHelper = fileInfoHelper;
    }

    /// <inheritdoc />
    public override bool IsFolder => false;

    protected override BitmapSource CreateImage()
    {
      return ExtensionImageProvider.GetImage(this.fileInfoHelper.GetFileExtension(this.FullPath), false);
    }

    /// <inheritdoc />
    public override void SetState(DocumentImportItemState newState)
    {
      // State is assigned before anything else so that InvalidateStatus at the end sees the new
      // value.
      this.State = newState;
      switch (newState)
      {
        case DocumentImportItemState.Uploaded:
          {
            decimal oldProgress;
            decimal newProgress;
            // Old and new progress are captured inside one lock so that another progress writer
            // cannot slip between them; for example, 40 becomes 100.
            lock (this.progressSyncObject)
            {
              oldProgress = this.Progress;
              Progress = 100.00M;
              newProgress = this.Progress;
            }

            // The counts are 0 and 1 here and 1 and 1 in the error branch, so only the first count
            // marks a failure.
            this.NotifyProgressChanged(oldProgress, newProgress, 0, 1);
            break;
          }

        // Both error states also count the file as finished and fill its progress to 100.
        case DocumentImportItemState.UploadingWithError:
        case DocumentImportItemState.UploadedWithErrors:
          {
            decimal oldProgress;
            decimal newProgress;
            lock (this.progressSyncObject)
            {
              oldProgress = this.Progress;
              Progress = 100.00M;
              newProgress = this.Progress;
            }

            this.NotifyProgressChanged(oldProgress, newProgress, 1, 1);
            break;
          }
      }

      // This runs for every state, including states that have no case in the switch above.
      this.InvalidateStatus();
    }

    /// <inheritdoc />
    public override void InvalidateStatus()
    {
      switch (this.State)
      {
        case DocumentImportItemState.ShowingInfo:
          // In ShowingInfo the size is converted to Int64 and formatted with ToFileSize.
          this.Status = Convert.ToInt64(this.TotalSize).ToFileSize();
          break;
        case DocumentImportItemState.PendingUpload:
          this.Status = Resources.PendingForUploadStatus;
          break;
        case DocumentImportItemState.Uploading:
          this.Status = Resources.UploadingStatus;
          break;
        case DocumentImportItemState.MultipartUploadFinalizing:
          this.Status = Resources.NotificationAreaFinalizingUploadLableCaption;
          break;
        case DocumentImportItemState.Uploaded:
          this.Status = Resources.UploadedStatus;
          break;
        case DocumentImportItemState.UploadingWithError:
        case DocumentImportItemState.UploadedWithErrors:
          this.Status = Resources.FaiedToUpoadStatus;
          break;
        // These states leave Status as it was, and so does any state not listed here.
        case DocumentImportItemState.ValidationError:
        case DocumentImportItemState.ChildItemsValidationError:
        case DocumentImportItemState.Canceled:
          break;
      }
    }

    /// <inheritdoc />
    public override void AcknowledgeChildProgressChange(decimal oldProgress,
                                                        decimal currentProgress,
                                                        int newFailuresCount,
                                                        int completedFilesCount,
                                                        DocumentImportItemViewModel item)
    {
      // do nothing because we don't have child items
    }

    /// <inheritdoc />
    public override void OnStatusMessage(DocumentImportStatusMessage message)
    {
      switch (message.Status)
      {
        case DocumentImportProgressStatus.Uploading:
          // SetState for Uploading does not touch progress, so the message's value is applied
          // afterwards.
          this.SetState(DocumentImportItemState.Uploading);
          this.IsProgressBarIndeterminate = false;
          decimal oldProgress;
          lock (this.progressSyncObject)
          {
            oldProgress = this.Progress;
            this.Progress = message.Progress;
          }

          // Both counts are zero because an in-progress update neither completes nor fails the
          // file.
          this.NotifyProgressChanged(oldProgress, message.Progress, 0, 0);
          break;
        case DocumentImportProgressStatus.Uploaded:
          this.SetState(DocumentImportItemState.Uploaded);
          break;
        case DocumentImportProgressStatus.UploadedWithErrors:
          this.SetState(DocumentImportItemState.UploadedWithErrors);
          break;
        // Progress is filled before the state change, and the bar becomes indeterminate because
        // finalizing gives no measurable progress.
        case DocumentImportProgressStatus.Finalizing:
          decimal progressBeforeFinalizing;
          lock (this.progressSyncObject)
          {
            progressBeforeFinalizing = this.Progress;
            this.Progress = 100.00M;
          }

          this.NotifyProgressChanged(progressBeforeFinalizing, this.Progress, 0, 0);
          this.SetState(DocumentImportItemState.MultipartUploadFinalizing);
          this.IsProgressBarIndeterminate = true;
          break;
        // This status is deliberately ignored.
        case DocumentImportProgressStatus.UploadingEventArgsGenerated:
          break;
        default:
          // Any other status throws, so a new DocumentImportProgressStatus value needs its own
          // case here.
          throw new ArgumentOutOfRangeException();
      }
    }
  }
}
