/*
 * Drives the document import pipeline for one user. Start attaches the import event handlers and
 * starts the session manager, maintenance service and Splunk service; Pause, Resume and Stop move
 * them between running and halted. Each import event becomes a message pushed onto the shared
 * event stream, mostly a DocumentImportStatusMessage whose status depends on the event kind. The
 * user id and the started and paused flags are touched only under one lock, so lifecycle calls
 * from different threads run one after another.
 */
using System;
using ZentaNor.Client.BusinessLogic.DocumentImport;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Common.Contracts.Models.Messages.DocumentImport;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.DocumentImport.Contracts.EventArgs;
using ZentaNor.DocumentImport.Contracts.Interfaces;
using ZentaNor.DocumentImport.Interfaces;

namespace ZentaNor.Client.DocumentImport
{
	public class DocumentImportService : IDocumentImportService
	{
		private readonly IImportSessionManager _importSessionManager;
		private readonly IDocumentImportEvents _documentImportEvents;
		private readonly IDocumentImportMaintenanceService _documentImportMaintenanceService;
		private readonly ISplunkService _splunkService;
		private readonly IEventStream _eventStream;
		private readonly IDocumentImportSettings _documentImportSettings;
		private readonly object _syncObject = new object();

		/// <summary>
		/// Set by Start and reused by Pause, Resume and Stop so they address the same user's import
		/// session.
		/// </summary>
		private string _userId;
		private bool _isPaused;
		/// <summary>
		/// Only Start sets this and only Stop clears it; while it is false, Resume skips restarting
		/// the session and Stop returns at once.
		/// </summary>
		private bool _isStarted;


		public DocumentImportService(
			IImportSessionManager importSessionManager,
			IEventStream eventStream,
			IDocumentImportEvents documentImportEvents,
			IDocumentImportMaintenanceService documentImportMaintenanceService,
			ISplunkService splunkService,
			IDocumentImportSettings documentImportSettings)
		{
			_importSessionManager = importSessionManager;
			_eventStream = eventStream;
			_documentImportEvents = documentImportEvents;
			_documentImportMaintenanceService = documentImportMaintenanceService;
			_splunkService = splunkService;
			_documentImportSettings = documentImportSettings;
		}

		public void Start(string currentUserId)
		{
			lock (_syncObject)
			{
				// With import disabled, nothing is subscribed and _isStarted stays false, so a
				// later Stop returns at once.
				if (!_documentImportSettings.DocumentImportEnabled)
				{
					return;
				}

				_userId = currentUserId;
				// Handlers are attached before the session manager starts, so events raised as
				// soon as it runs are already relayed.
				_documentImportEvents.DocumentUploadProgressChanged += DocumentImportEvents_DocumentUploadProgressChanged;
				_documentImportEvents.SessionUploadFinished += DocumentImportEventsOnSessionUploadFinished;
				_documentImportEvents.ImportError += DocumentImportEventsOnImportError;
				_documentImportEvents.DocumentProcessingCompleted += DocumentImportEventsOnDocumentProcessingCompleted;
				_documentImportEvents.DocumentProcessingCancelled += DocumentImportEventsOnDocumentProcessingCancelled;
				_documentImportEvents.DocumentMultipartUploadFinalizing += DocumentImportEventsOnDocumentMultipartUploadFinalizing;

				_importSessionManager.Start(_userId);
				_documentImportMaintenanceService.Start(_userId);
				_splunkService.Start();
				_eventStream.Push(new DocumentImportServiceStarted { UserId = currentUserId });

				_isStarted = true;
			}
		}

		public void Pause()
		{
			lock (_syncObject)
			{
				_importSessionManager.PauseImportSession(_userId);
				_documentImportMaintenanceService.Stop();
				// Pause passes false to the Splunk stop where Stop passes true; the handlers stay
				// attached, so events raised while paused are still relayed.
				_splunkService.Stop(false);
				_eventStream.Push(new DocumentImportServicePaused());
				_isPaused = true;
			}
		}

		public void Resume()
		{
			lock (_syncObject)
			{
				// The session and maintenance restart only for a started and paused service, while
				// Splunk is started on every call, even without a prior Pause.
				if (_isPaused && _isStarted)
				{
					_importSessionManager.Start(_userId);
					_documentImportMaintenanceService.Start(_userId);
					_isPaused = false;
					_eventStream.Push(new DocumentImportServiceResumed() { UserId = _userId });
				}

				_splunkService.Start();
			}
		}

		public void Stop()
		{
			lock (_syncObject)
			{
				if (!_isStarted)
				{
					return;
				}

				// Components stop before the handlers are detached, so events raised while they
				// shut down still reach the stream.
				_importSessionManager.Stop(_userId);
				_documentImportMaintenanceService.Stop();
				_eventStream.Push(new DocumentImportServiceStopped());

				_documentImportEvents.DocumentProcessingCancelled -= DocumentImportEventsOnDocumentProcessingCancelled;
				_documentImportEvents.DocumentProcessingCompleted -= DocumentImportEventsOnDocumentProcessingCompleted;
				_documentImportEvents.DocumentUploadProgressChanged -= DocumentImportEvents_DocumentUploadProgressChanged;
				_documentImportEvents.SessionUploadFinished -= DocumentImportEventsOnSessionUploadFinished;
				_documentImportEvents.ImportError -= DocumentImportEventsOnImportError;
				_documentImportEvents.DocumentMultipartUploadFinalizing -= DocumentImportEventsOnDocumentMultipartUploadFinalizing;

				_splunkService.Stop(true);
				_isStarted = false;
			}
		}

		private void DocumentImportEventsOnImportError(object sender, ImportErrorEventArgs e)
		{
			// A missing exception leaves ErrorMessage null through the null-conditional access
			// instead of throwing.
			_eventStream.Push(new DocumentImportStatusMessage
			{
				Id = e.ItemId,
				ItemSize = e.ItemSize,
				ErrorCode = e.ErrorCode,
				Status = DocumentImportProgressStatus.Failed,
				ErrorMessage = e.Exception?.Message,
				IsFolder = e.IsFolder
			});
		}

		private void DocumentImportEventsOnSessionUploadFinished(object sender, SessionUploadFinishedEventArgs e)
		{
			_eventStream.Push(new DocumentImportSessionUploadFinishedMessage
			{
				SessionId = e.SessionId
			});
		}

		private void DocumentImportEvents_DocumentUploadProgressChanged(object sender, DocumentUploadProgressChangedEventArgs e)
		{
			// Progress is copied as a decimal; upload messages carry no error fields.
			_eventStream.Push(new DocumentImportStatusMessage
			{
				Id = e.ItemId,
				ItemSize = e.ItemSize,
				Progress = (decimal)e.ProgressPercentage,
				Status = DocumentImportProgressStatus.Uploading
			});
		}

		private void DocumentImportEventsOnDocumentProcessingCompleted(object sender, DocumentProcessingCompletedEventArgs e)
		{
			// Completion reports Progress 100, as multipart finalizing does, so consumers tell the
			// two apart by Status.
			_eventStream.Push(new DocumentImportStatusMessage
			{
				Id = e.ItemId,
				ItemSize = e.ItemSize,
				Progress = 100,
				Status = DocumentImportProgressStatus.SuccessfullyFinished
			});
		}

		private void DocumentImportEventsOnDocumentProcessingCancelled(object sender, DocumentProcessingCancelledEventArgs e)
		{
			// Cancellation puts the cancellation text in ErrorMessage and sets no Progress.
			_eventStream.Push(new DocumentImportStatusMessage
			{
				Id = e.ItemId,
				ItemSize = e.ItemSize,
				Status = DocumentImportProgressStatus.Cancelled,
				ErrorMessage = e.CancellationMessage
			});
		}

		private void DocumentImportEventsOnDocumentMultipartUploadFinalizing(object sender, DocumentMultipartUploadFinalizingEventArgs e)
		{
			_eventStream.Push(new DocumentImportStatusMessage
			{
				Id = e.ItemId,
				Status = DocumentImportProgressStatus.MultipartUploadFinalizing,
				ItemSize = e.ItemSize,
				Progress = 100
			});
		}
	}
}
