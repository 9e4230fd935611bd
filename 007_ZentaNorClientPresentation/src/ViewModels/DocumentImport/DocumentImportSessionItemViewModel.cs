/*
 * Holds the display state of one queued document import session for a list view: header, status
 * text, failed-item flag, progress bar visibility and percentage. SetImportSession loads a session
 * snapshot and maps its server state to a local item state. SwitchToUploadInitializationState
 * subscribes to status messages from the event stream, SwitchToFinalizingState moves on, and
 * SwitchToCompletedState drops the subscription and recounts files from the report. File counts
 * and byte totals live in private fields; the Switch methods and each handled message rebuild the
 * texts from them, while partial byte counts per file feed the progress percentage under a lock.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.DocumentImport.Contracts.Models;
using ReactiveUI;
using ImportSessionState = ZentaNor.DocumentImport.Contracts.Enumerations.ImportSessionState;

namespace ZentaNor.Client.Presentation.ViewModels.DocumentImport
{
    public class DocumentImportSessionItemViewModel : ViewModelReactiveObject
    {
        private readonly IEventStream _eventStream;
        private readonly IExceptionLogger _exceptionLogger;
        /// <summary>
        /// Lock shared by the code that records partial bytes and the code that sums them into
        /// Progress.
        /// </summary>
        private readonly object _progressSyncObject;
        /// <summary>
        /// Bytes sent so far for each file still uploading, keyed by message Id; an entry is
        /// removed when its file ends and its full size moves into _processedFilesSize.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, decimal> _itemsUploadingProgressData;
        /// <summary>
        /// Starts true; nothing in this class sets it to false.
        /// </summary>
        private bool _isCancelDeleteOperationEnabled = true;
        private Guid _importSessionId;
        private string _sessionHeader;
        private bool _isActive;
        private DocumentImportSessionItemState _sessionState;
        private bool _hasFailedItems;
        /// <summary>
        /// Backing field of SessionStateText.
        /// </summary>
        private string _sessionStateData;
        private bool _isProgressBarVisible;
        private decimal _progress;

        private int _totalFilesCount;
        private int _uploadedFilesCount;
        private int _failedFilesCount;
        private decimal _totalFilesSize;
        private decimal _processedFilesSize;

        private IDisposable _uploadingProgressSubscription;

        public DocumentImportSessionItemViewModel(IEventStream eventStream, IExceptionLogger exceptionLogger)
        {
            _eventStream = eventStream;
            _exceptionLogger = exceptionLogger;
            _progressSyncObject = new object();
            _itemsUploadingProgressData = new ConcurrentDictionary<Guid, decimal>();
        }

        public string ReportsFolderPath { get; private set; }

        public List<ImportSessionReportRecord> ImportSessionReport { get; private set; }

        public string DestinationId { get; private set; }

        public StorageItemType DestinationType { get; private set; }

        public Guid ImportSessionId
        {
            get => _importSessionId;
            private set => _importSessionId = value;
        }

        public string SessionHeader
        {
            get => _sessionHeader;
            private set => this.RaiseAndSetIfChanged(ref _sessionHeader, value);
        }

        public bool IsActive
        {
            get => _isActive;
            set => this.RaiseAndSetIfChanged(ref _isActive, value);
        }

        public string SessionStateText
        {
            get => _sessionStateData;
            set => this.RaiseAndSetIfChanged(ref _sessionStateData, value);
        }

        public DocumentImportSessionItemState SessionState
        {
            get => _sessionState;
            set => this.RaiseAndSetIfChanged(ref _sessionState, value);
        }

        public bool HasFailedItems
        {
            get => _hasFailedItems;
            set => this.RaiseAndSetIfChanged(ref _hasFailedItems, value);
        }

        public bool IsProgressBarVisible
        {
            get => _isProgressBarVisible;
            set => this.RaiseAndSetIfChanged(ref _isProgressBarVisible, value);
        }

        public decimal Progress
        {
            get => _progress;
            set => this.RaiseAndSetIfChanged(ref _progress, value);
        }

        public bool IsCancelDeleteOperationEnabled
        {
            get => _isCancelDeleteOperationEnabled;
            set => this.RaiseAndSetIfChanged(ref _isCancelDeleteOperationEnabled, value);
        }

        /// <summary>
        /// True when the loaded snapshot was Canceling; SwitchToCompletedState clears it.
        /// </summary>
        public bool IsSessionCancelationIncomplete { get; private set; }

        /// <summary>
        /// QueuedDateUtc must have a value, or .Value throws InvalidOperationException; a server
        /// state outside the mapped cases throws ArgumentOutOfRangeException.
        /// </summary>
        public void SetImportSession(ImportSessionShort importSession)
        {
            ImportSessionId = importSession.SessionId;
            DestinationId = importSession.DestinationId;
            DestinationType = (StorageItemType) importSession.DestinationType;
            IsActive = importSession.IsActive;
            // Format arguments in order: file count, folder count, destination name, and queued
            // time converted to local time in the short "g" pattern.
            SessionHeader = string.Format(Resources.QueuedImportSessionsHeaderFormat, importSession.TotalNumberOfFiles,
                importSession.TotalNumberOfFolders, importSession.DestinationName, importSession.QueuedDateUtc.Value.ToLocalTime().ToString("g"));
            SessionState = GetDocumentImportSessionInitialStatus(importSession);
            _totalFilesCount = importSession.TotalNumberOfFiles;
            // A Canceling session is shown as UploadFinalizing, so this flag is the only record
            // that it was a cancellation.
            IsSessionCancelationIncomplete = importSession.SessionState == ImportSessionState.Canceling;

            // Only a completed session carries a report, and the file counts are then taken from
            // it.
            if (_sessionState == DocumentImportSessionItemState.Completed)
            {
                SetImportSessionReport(importSession.ImportSessionReport, importSession.ReportsFolderPath);
            }

            InvalidateSessionStatusData();
        }

        /// <summary>
        /// Only stores counters; texts and Progress stay unchanged until the next handled message
        /// or state switch. Canceled files are counted with the failed ones.
        /// </summary>
        public void UpdateSessionProgress(ImportSessionProgressInfo importSessionProgressInfo)
        {
            _totalFilesCount = importSessionProgressInfo.TotalFilesCount;
            _uploadedFilesCount = importSessionProgressInfo.UploadedFilesCount;
            _failedFilesCount = importSessionProgressInfo.FailedFilesCount + importSessionProgressInfo.CanceledFilesCount;
            _totalFilesSize = (decimal) importSessionProgressInfo.TotalFilesSize;
            _processedFilesSize = (decimal) importSessionProgressInfo.ProcessedFilesSize;
        }

        public void SwitchToUploadInitializationState()
        {
            // Subscription is created after the state is set, and InvalidateSessionStatusData then
            // shows the initialization text.
            IsActive = true;
            SessionState = DocumentImportSessionItemState.UploadInitialization;
            CreateUploadIniotializationSubscription();
            InvalidateSessionStatusData();
        }

        public void SwitchToFinalizingState()
        {
            SessionState = DocumentImportSessionItemState.UploadFinalizing;
            InvalidateSessionStatusData();
        }

        /// <summary>
        /// The subscription is released first so that no later status message changes the counters
        /// after the report has set them.
        /// </summary>
        public void SwitchToCompletedState(List<ImportSessionReportRecord> importSessionReport, string reportFolderPath)
        {
            ReleaseUploadingProgressSubscription();
            IsActive = false;
            IsSessionCancelationIncomplete = false;
            SessionState = DocumentImportSessionItemState.Completed;
            SetImportSessionReport(importSessionReport, reportFolderPath);
            InvalidateSessionStatusData();
        }

        /// <summary>
        /// Also releases the status-message subscription so no handler runs after disposal.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            ReleaseUploadingProgressSubscription();
        }

        private void SetImportSessionReport(List<ImportSessionReportRecord> importSessionReport, string reportFolderPath)
        {
            ReportsFolderPath = reportFolderPath;
            ImportSessionReport = importSessionReport;
            // Example: records {success, 3 files}, {failure, 1}, {success, 2} give 5 uploaded and
            // 1 failed; _totalFilesCount is left as it was.
            _uploadedFilesCount = importSessionReport.Where(i => i.IsSuccessful).Sum(i => i.NumberOfFiles);
            _failedFilesCount = importSessionReport.Where(i => !i.IsSuccessful).Sum(i => i.NumberOfFiles);
        }

        /// <summary>
        /// Maps the server session state to the local item state; UploadInitialization and
        /// Uploading are never produced here, only by the Switch methods and the message handler.
        /// </summary>
        private DocumentImportSessionItemState GetDocumentImportSessionInitialStatus(ImportSessionShort importSession)
        {
            switch (importSession.SessionState)
            {
                case ImportSessionState.ReadyToUpload:
                case ImportSessionState.Uploading:
                    return DocumentImportSessionItemState.PendingUpload;
                case ImportSessionState.Canceling:
                case ImportSessionState.Finalizing:
                    return DocumentImportSessionItemState.UploadFinalizing;
                case ImportSessionState.Completed:
                    return DocumentImportSessionItemState.Completed;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// HasFailedItems is set first because the Uploading and Completed branches read it.
        /// </summary>
        private void InvalidateSessionStatusData()
        {
            HasFailedItems = _failedFilesCount > 0;
            switch (SessionState)
            {
                case DocumentImportSessionItemState.PendingUpload:
                    IsProgressBarVisible = false;
                    SessionStateText = Resources.QueuedImportSessionPendingStatus;
                    break;
                case DocumentImportSessionItemState.UploadInitialization:
                    IsProgressBarVisible = false;
                    SessionStateText = Resources.QueuedImportSessionInitializationStatus;
                    break;
                case DocumentImportSessionItemState.Uploading:
                    IsProgressBarVisible = true;
                    // Arguments: uploaded, total and failed counts when any failed, otherwise
                    // uploaded and total only.
                    SessionStateText = HasFailedItems ? 
                        string.Format(Resources.FaiedToUpoadStatusFormat, _uploadedFilesCount, _totalFilesCount, _failedFilesCount) :
                        string.Format(Resources.UploadingMultipleItemsStatusFormat, _uploadedFilesCount, _totalFilesCount);
                    break;
                case DocumentImportSessionItemState.UploadFinalizing:
                    IsProgressBarVisible = true;
                    SessionStateText = Resources.QueuedImportSessionFinalizingStatus;
                    break;
                case DocumentImportSessionItemState.Completed:
                    IsProgressBarVisible = false;
                    SessionStateText = HasFailedItems ? 
                        string.Format(Resources.QueuedImportSessionFaiedToUpoadStatusFormat, _uploadedFilesCount, _totalFilesCount, _failedFilesCount) :
                        string.Format(Resources.QueuedImportSessionUploadedStatusFormat, _uploadedFilesCount);
                    break;
                // Any other state leaves the previous text and bar visibility as they were.
                default:
                    return;
            }
        }

        private void InvalidateSessionProgress()
        {
            lock (_progressSyncObject)
            {
                // Example: total 1000, processed 400, in-flight partials 150 and 50 give (400 +
                // 200) / 1000 * 100 = 60. A zero total yields 0 instead of dividing by zero.
                var progress = _totalFilesSize == decimal.Zero ? decimal.Zero : (_processedFilesSize + _itemsUploadingProgressData.Sum(i => i.Value)) / _totalFilesSize * 100;
                // Capped at 100 because processed and partial bytes can add past the total.
                Progress = Math.Min(100, progress);
            }
        }

        private void CreateUploadIniotializationSubscription()
        {
            // Any earlier subscription is disposed first, so calling this twice leaves one
            // handler.
            ReleaseUploadingProgressSubscription();
            
            // Only DocumentImportStatusMessage events reach the handler, wired through
            // SubscribeSafe with the exception logger.
            _uploadingProgressSubscription = _eventStream
                .Of<DocumentImportStatusMessage>()
                .SubscribeSafe(OnDocumentImportStatusMessage, _exceptionLogger);
        }

        /// <summary>
        /// Every message, folder ones included, moves the state to Uploading; folder messages then
        /// return without refreshing texts or progress.
        /// </summary>
        private void OnDocumentImportStatusMessage(DocumentImportStatusMessage message)
        {
            SessionState = DocumentImportSessionItemState.Uploading;
            if (message.IsFolder ?? false)
            {
                return;
            }

            switch (message.Status)
            {
                case DocumentImportProgressStatus.UploadStarted:
                case DocumentImportProgressStatus.UploadProgress:
                    lock (_progressSyncObject)
                    {
                        // Progress is a percentage of the item size; example: 25 of a 2000-byte
                        // file gives 500 bytes.
                        var progressBites = message.Progress / 100 * (decimal) message.ItemSize;
                        // The latest value replaces the old one rather than adding to it, since
                        // each message reports the total sent so far.
                        _itemsUploadingProgressData.AddOrUpdate(message.Id, progressBites, (key, oldValue) => progressBites);
                    }

                    break;
                case DocumentImportProgressStatus.UploadCompleted:
                case DocumentImportProgressStatus.UploadFailed:
                case DocumentImportProgressStatus.UploadCanceled:
                    // The full item size counts as processed whether the file completed, failed or
                    // was canceled, so the bar still advances over failures.
                    _processedFilesSize += (decimal) message.ItemSize;
                    // Dropping the partial entry avoids counting the same bytes twice alongside
                    // _processedFilesSize.
                    _itemsUploadingProgressData.TryRemove(message.Id, out _);

                    if (message.Status == DocumentImportProgressStatus.UploadCompleted)
                    {
                        _uploadedFilesCount++;
                    }
                    else
                    {
                        _failedFilesCount++;
                    }

                    break;
                default:
                    // An unknown status throws before the texts or progress are refreshed.
                    throw new ArgumentOutOfRangeException();
            }

            InvalidateSessionStatusData();
            InvalidateSessionProgress();
        }

        private void ReleaseUploadingProgressSubscription()
        {
            _uploadingProgressSubscription?.Dispose();
            // Set to null so a second release does nothing.
            _uploadingProgressSubscription = null;
        }
    }
}
