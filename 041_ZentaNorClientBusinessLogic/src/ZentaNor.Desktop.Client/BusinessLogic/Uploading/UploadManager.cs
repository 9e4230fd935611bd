/*
 * Runs document and attachment uploads one at a time on a dedicated thread that the constructor
 * starts, reading from a blocking queue. Enqueue rejects a file whose last-write ticks match those
 * recorded when its last upload began, and a file that is already queued. It then sets a status
 * and adds the item. The consumer waits on a gate that Start opens and Stop closes, drops items
 * for another user or items that were cancelled, and sends the rest to the matching uploader.
 * ExecuteUpload validates size, uploads from a temp copy, saves state and raises UploadFinished.
 * An AuthorizationNeeded result puts the item back in the queue.
 */
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Common.Infrastructure.Tracing;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V2;
using System;
using System.Collections.Concurrent;
using ConcurrentCollections;
using System.Threading;

namespace ZentaNor.Client.BusinessLogic.Uploading
{
	public class UploadManager : IDisposable
	{
		private const int FileCopyRetry = 3;
		private const int FileCheckLockedStateRetry = 5;

		private const string UploadThreadName = "UploadManagerThread";
		private const string ClientIdName = "3dPartyClientId";

		private readonly IExceptionLogger exceptionLogger;
		private readonly IDocumentUploader<DocumentUploadObject, StorageItemInfo> documentUploader;
		private readonly IDocumentUploader<DocumentAttachmentUploadObject, DocumentAttachment> documentAttachmentUploader;
		private readonly IFileInfoHelper fileInfoHelper;
		private readonly IUserAdapter userAdapter;
		private readonly INotificationsSettingsAdapter notificationsSettingsAdapter;
		private readonly IRepositoryOptionsHelper repositoryOptionsHelper;
		/// <summary>
		/// Set only by the consumer thread, and read by CancelDocumentUploading from other threads.
		/// </summary>
		private BaseUploadObject activeUpload;

		private BlockingCollection<BaseUploadObject> uploadQueue;
		/// <summary>
		/// Case-insensitive set of file names waiting in the queue. It blocks duplicate enqueues
		/// and feeds IsQueuedOrProtected.
		/// </summary>
		private ConcurrentHashSet<string> queuedFiles;
		/// <summary>
		/// Names held by ProtectFileName and UnprotectFileName calls, case-insensitive.
		/// </summary>
		private ReferenceCountDictionary<string> uploadingRequests;
		private Thread uploadThread;
		private CancellationTokenSource cancellationTokenSource;

		/// <summary>
		/// Starts unset, so nothing is uploaded until Start is called.
		/// </summary>
		private ManualResetEventSlim canConsume;
		/// <summary>
		/// Last-write ticks read when each upload began. Enqueue rejects a file whose current ticks
		/// are equal, and a failed upload removes its entry so the file can be queued again.
		/// </summary>
		private ConcurrentDictionary<string, long> lastUploadedWriteTicks;

		#region Constructor

		public UploadManager(
			IExceptionLogger exceptionLogger,
			IDocumentUploader<DocumentUploadObject, StorageItemInfo> documentUploader,
			IDocumentUploader<DocumentAttachmentUploadObject, DocumentAttachment> documentAttachmentUploader,
			IFileInfoHelper fileInfoHelper,
			IUserAdapter userAdapter,
			INotificationsSettingsAdapter notificationsSettingsAdapter,
			IRepositoryOptionsHelper repositoryOptionsHelper)
		{
			this.exceptionLogger = exceptionLogger;
			this.documentUploader = documentUploader;
			this.documentAttachmentUploader = documentAttachmentUploader;
			this.fileInfoHelper = fileInfoHelper;
			this.userAdapter = userAdapter;
			this.notificationsSettingsAdapter = notificationsSettingsAdapter;
			this.repositoryOptionsHelper = repositoryOptionsHelper;

			lastUploadedWriteTicks = new ConcurrentDictionary<string, long>();
			canConsume = new ManualResetEventSlim(false);
			cancellationTokenSource = new CancellationTokenSource();
			uploadingRequests = new ReferenceCountDictionary<string>(StringComparer.OrdinalIgnoreCase);
			queuedFiles = new ConcurrentHashSet<string>(StringComparer.OrdinalIgnoreCase);
			uploadQueue = new BlockingCollection<BaseUploadObject>();
			// The thread starts at once and blocks in the queue until items arrive.
			uploadThread = new Thread(ConsumeUploadQueueSafe)
			{ Name = UploadThreadName };
			uploadThread.Start();
		}

		#endregion Constructor

		#region Public Properties

		/// <summary>
		/// Both properties forward to the uploader's own handler, so setting one replaces the
		/// handler rather than adding to it.
		/// </summary>
		public EventHandler<DocumentSaveArgs<DocumentUploadObject, StorageItemInfo>> DocumentUploaded
		{
			get => documentUploader.UploadFinished;
			set => documentUploader.UploadFinished = value;
		}

		public EventHandler<DocumentSaveArgs<DocumentAttachmentUploadObject, DocumentAttachment>> DocumentAttachmentUploaded
		{
			get => documentAttachmentUploader.UploadFinished;
			set => documentAttachmentUploader.UploadFinished = value;
		}

		#endregion Public Properties

		#region Private Methods

		/// <summary>
		/// Restarts consumption after an unexpected exception. The item being handled at that
		/// moment has already left the queue. Cancellation or a thread abort ends the loop for
		/// good.
		/// </summary>
		private void ConsumeUploadQueueSafe()
		{
			TracingHelper.WriteIfEnabled("UploadManager: Start consuming of Upload Queue");
			bool shouldConsumeNext;
			do
			{
				shouldConsumeNext = false;
				try
				{
					ConsumeUploadQueue(cancellationTokenSource.Token);
				}
				catch (OperationCanceledException)
				{
					TracingHelper.WriteIfEnabled("UploadManager::ConsumeUploadQueue OperationCanceledException. Stop consuming of Upload Queue");
				}
				catch (ThreadAbortException)
				{
					TracingHelper.WriteIfEnabled("UploadManager::ConsumeUploadQueue ThreadAbortException. Stop consuming of Upload Queue");
				}
				catch (Exception e)
				{
					shouldConsumeNext = true;
					exceptionLogger.Log(e);
					TracingHelper.WriteIfEnabled("UploadManager::ConsumeUploadQueue fatal error: {0}", e.Message);
				}
			} while (shouldConsumeNext);

			TracingHelper.WriteIfEnabled("UploadManager: Stop consuming of Upload Queue");
		}

		private void ConsumeUploadQueue(CancellationToken token)
		{
			// The token makes both the blocking take and canConsume.Wait throw
			// OperationCanceledException, which is how Dispose ends the thread.
			foreach (var uploadUpload in uploadQueue.GetConsumingEnumerable(token))
			{
				activeUpload = uploadUpload;
				// The item is already dequeued here, so after Stop it is held until Start opens
				// the gate.
				canConsume.Wait(token);
				var currentUserId = userAdapter.GetCurrentUserId();
				// An item that is skipped has its name removed from queuedFiles so the file can be
				// enqueued again later.
				if (!currentUserId.HasResult || uploadUpload.UserId != currentUserId.Result || uploadUpload.UploadCancellation.Token.IsCancellationRequested)
				{
					//This file should not be uploaded or its upload is canceled
					queuedFiles.TryRemove(uploadUpload.FullFileName);
				}
				else if (uploadUpload is DocumentUploadObject)
				{
					this.ExecuteUpload(uploadUpload as DocumentUploadObject, documentUploader);
				}
				else
				{
					// Any item that is not a DocumentUploadObject is treated as an attachment.
					this.ExecuteUpload(uploadUpload as DocumentAttachmentUploadObject, documentAttachmentUploader);
				}
				activeUpload = null;
			}
		}
		
		private void ExecuteUpload<TData, TResult>(TData uploadObject, IDocumentUploader<TData, TResult> uploader)
			where TData : BaseUploadObject
			where TResult : class
		{
			OperationResult<TResult> uploadResult = null;
			TData currentUploadObject = uploadObject;
			var sourceFileName = currentUploadObject.FullFileName;
			try
			{
				try
				{
					// We read the last write time before try to upload the file and save it in a local variable
					// But name it currentUploadTicks because this operation can take some time, and we don't want to lose the ticks
					// so later we update the last write time to this ticks inseard of fetching the data again to double check against race
					// test case: update file on seconds resolution lvel and touch it
					long currentUploadTicks = fileInfoHelper.GetLastWriteTimeTicksUtc(sourceFileName);
					lastUploadedWriteTicks.AddOrUpdate(sourceFileName, s => currentUploadTicks, (s, l) => currentUploadTicks);
					// The name is removed before the upload, so an Enqueue during the upload is
					// accepted if the file's ticks have changed.
					queuedFiles.TryRemove(sourceFileName);
					var fileExists = fileInfoHelper.Exists(sourceFileName);
					var fileLength = fileExists
						? fileInfoHelper.GetFileSize(sourceFileName)
						: (long?)null;
					// A missing file is checked with length 0 and is then passed to the uploader.
					var isFileTooBig = repositoryOptionsHelper.CheckUploadAllowedByCabinet(uploadObject.CabinetId, fileLength ?? 0, uploader.MaxUploadSize) == UploadSizeValidationResult.TooBig;
					var isZeroByteFile = fileLength == 0;
					// Example: an existing 0-byte file with ShowZeroByteError set gives NoResult
					// with "File has 0 KB size". An oversized file gives NotAllowed. Neither one
					// is uploaded.
					if (fileExists && (isFileTooBig || notificationsSettingsAdapter.ShowZeroByteError && isZeroByteFile))
					{
						var message = isFileTooBig
							? "File too big"
							: "File has 0 KB size";
						var status = isFileTooBig
							? OperationStatus.NotAllowed
							: OperationStatus.NoResult;

						uploadResult = new OperationResult(message, status)
							.ToEmptyResult<TResult>();
					}
					else
					{
						if (uploadObject.ClientContext != null)
						{
							// Puts the client context into the logical call context under
							// ClientIdName, so code called further down this flow can read it.
							System.Runtime.Remoting.Messaging.CallContext.LogicalSetData(ClientIdName, uploadObject.ClientContext);
						}

						uploader.LoadUploadObjectData(currentUploadObject);
						// An omitted upload counts as a success.
						if (uploader.CheckContentUploadingShouldBeOmitted(currentUploadObject))
						{
							uploadObject.WasUploadOmitted = true;
							uploadResult = OperationResult.Successful<TResult>();
						}
						else
						{
							uploader.ProcessUploadingState(currentUploadObject, 0, SaveStatus.SaveInProcess);
							uploader.AddJournalRecord(currentUploadObject, sourceFileName, "Upload consumed");

							// The upload reads from a temp copy, retried while the source is
							// locked, and the copy is deleted even when the upload throws.
							WaitForFileUnlockingIfNeeded(currentUploadObject, sourceFileName);
							var tempName = fileInfoHelper.GetTempFileName(true);
							ExceptionHelper.RetryIfFileLocked(() =>
							{
								uploader.CopyDocumentToTempFolder(currentUploadObject, sourceFileName, tempName);
							}, FileCopyRetry);
							try
							{
								uploadResult = uploader.UploadDocument(currentUploadObject, sourceFileName, tempName);
							}
							finally
							{
								ExceptionHelper.DeleteFileSafe(tempName);
							}
						}
					}
				}
				catch (Exception exception)
				{
					// Any exception becomes an UnknownError result, so the journal, state and
					// event always receive a result.
					exceptionLogger.Log(exception);
					uploadResult = new OperationResult(exception.Message, OperationStatus.UnknownError)
						.ToEmptyResult<TResult>();
				}

				uploader.AddJournalRecord(currentUploadObject, uploadResult, "Upload finished");
				// After a successful requeue, returning skips saving state and raising the event.
				// The outer finally still removes the ticks, because the result is not successful.
				if (uploadResult.Status == OperationStatus.AuthorizationNeeded)
				{
					var record = RetryUpload<TResult>(currentUploadObject);
					if (record != null)
					{
						uploadResult = record;
					}
					else
					{
						return;
					}
				}

				uploader.SaveUploadState(currentUploadObject, uploadResult);

				// If the same file was enqueued or protected meanwhile, its status is set back to
				// NeedToBeUploaded after the save.
				if (IsQueuedOrProtected(uploadObject.FullFileName))
				{
					uploader.ProcessUploadingState(uploadObject, 0, SaveStatus.NeedToBeUploaded);
				}

				OnUploadFinished(currentUploadObject, uploadResult, uploader);
			}
			finally
			{
				if (!uploadResult.IsSuccessful)
				{
					// Remove time ticks if file upload was failed, to have an ability to retry upload
					lastUploadedWriteTicks.TryRemove(sourceFileName, out _);
				}
			}
		}

		/// <summary>
		/// Opens the file for reading only to probe whether it is locked, with up to
		/// FileCheckLockedStateRetry attempts.
		/// </summary>
		private void WaitForFileUnlockingIfNeeded(BaseUploadObject uploadObject, string filePath)
		{
			if (uploadObject.TryToWaitForFileUnlockingOnUpload)
			{
				ExceptionHelper.RetryIfFileLocked(() =>
				{
					using (fileInfoHelper.OpenRead(filePath))
					{
						// ok, just open for a while
					}
				}, FileCheckLockedStateRetry);
			}
		}

		/// <summary>
		/// Exceptions from subscriber handlers are logged and kept out of the consumer loop.
		/// </summary>
		private void OnUploadFinished<TData, TResult>(TData uploadObject, OperationResult<TResult> operationResult,
			IDocumentUploader<TData, TResult> uploader)
			where TData : BaseUploadObject where TResult : class
		{
			try
			{
				// notify subscibers about upload has completed
				uploader.UploadFinished?.Invoke(this, new DocumentSaveArgs<TData, TResult>(uploadObject, operationResult));
			}
			catch (Exception e)
			{
				exceptionLogger.Log(e);
				TracingHelper.WriteIfEnabled("UploadManager::ConsumeUploadQueue::OnUploaded call error: {0} for {1}", e.Message, uploadObject);
			}
		}

		/// <summary>
		/// Adds the item only if its name is not already queued, and skips the tick check that
		/// Enqueue applies. Null means requeued, and an exception becomes an UnknownError result.
		/// </summary>
		private OperationResult<TResult> RetryUpload<TResult>(BaseUploadObject uploadObject)
		{
			try
			{
				if (queuedFiles.Add(uploadObject.FullFileName))
				{
					uploadQueue?.Add(uploadObject);
				}

				// to prevent change to failed state
				return null;
			}
			catch (Exception e)
			{
				exceptionLogger.Log(e);
				return new OperationResult(e.Message, OperationStatus.UnknownError)
					.ToEmptyResult<TResult>();
			}
		}

		#endregion Private Methods

		#region Public Methods

		/// <summary>
		/// Cancelling first releases the consumer from the queue or the gate, and Join waits for it
		/// to exit before the queue is disposed.
		/// </summary>
		public void Dispose()
		{
			cancellationTokenSource?.Cancel();
			uploadThread.Join();

			cancellationTokenSource?.Dispose();
			if (uploadQueue != null)
			{
				if (!uploadQueue.IsAddingCompleted)
				{
					uploadQueue.CompleteAdding();
				}

				uploadQueue.Dispose();
			}
			queuedFiles?.Clear();
			GC.SuppressFinalize(this);
		}

		public void Start()
		{
			canConsume.Set();
		}

		/// <summary>
		/// Closes the gate, so the consumer finishes its current item and then holds the next one.
		/// Calling it on the upload thread throws.
		/// </summary>
		public void Stop()
		{
			if (Thread.CurrentThread == uploadThread)
			{
				throw new InvalidOperationException("Uploading thread is going to be locked");
			}
			canConsume.Reset();
		}

		/// <summary>
		/// Returns true only when the item was added. Example: if the last upload began at ticks T,
		/// an Enqueue while the file is still at T is rejected, and one after an edit to T2 is
		/// accepted. A file with no recorded ticks compares against 0.
		/// </summary>
		public virtual bool Enqueue(BaseUploadObject uploadObject)
		{
			var canAdded = false;
			if (uploadQueue?.IsAddingCompleted == false && queuedFiles != null)
			{
				var writeTime = fileInfoHelper.GetLastWriteTimeTicksUtc(uploadObject.FullFileName);
				lastUploadedWriteTicks.TryGetValue(uploadObject.FullFileName, out var lastWriteTime);
				if (writeTime != lastWriteTime && queuedFiles.Add(uploadObject.FullFileName))
				{
					UnprotectFileName(uploadObject.FullFileName);
					// With the gate open the item is marked NeedToBeUploaded. Otherwise only
					// documents are marked as waiting for connection.
					if (canConsume.IsSet)
					{
						if (uploadObject is DocumentUploadObject)
						{
							documentUploader.ProcessUploadingState(uploadObject as DocumentUploadObject, 0, SaveStatus.NeedToBeUploaded);
						}
						else
						{
							documentAttachmentUploader.ProcessUploadingState(uploadObject as DocumentAttachmentUploadObject, 0, SaveStatus.NeedToBeUploaded);
						}
					}
					else
					{
						if (uploadObject is DocumentUploadObject)
						{
							documentUploader.ProcessWaitingForConnectionState(uploadObject as DocumentUploadObject);
						}
					}
					uploadQueue.Add(uploadObject);
					canAdded = true;
				}
			}
			UnprotectFileName(uploadObject.FullFileName);
			return canAdded;
		}

		/// <summary>
		/// Protection is counted per name by uploadingRequests, and IsQueuedOrProtected reports
		/// protected names.
		/// </summary>
		public void ProtectFileName(string fileName)
		{
			uploadingRequests?.AddKeyReference(fileName);
		}

		public void UnprotectFileName(string fileName)
		{
			uploadingRequests?.RemoveKeyReference(fileName);
		}

		public bool IsQueuedOrProtected(string fileName)
		{
			return queuedFiles?.Contains(fileName) == true || uploadingRequests?.ContainsKey(fileName) == true;
		}

		/// <summary>
		/// Cancels the token of the active item and of every queued item with this name. Queued
		/// items stay in the queue and are dropped by the consumer's cancellation check when
		/// dequeued.
		/// </summary>
		public void CancelDocumentUploading(string fileName)
		{
			if (string.Equals(activeUpload?.FullFileName, fileName, StringComparison.OrdinalIgnoreCase))
			{
				activeUpload.UploadCancellation.Cancel();
			}
			foreach (var uploadObject in uploadQueue?.ToArray())
			{
				if (string.Equals(uploadObject?.FullFileName, fileName, StringComparison.OrdinalIgnoreCase))
				{
					uploadObject.UploadCancellation.Cancel();
				}
			}
			queuedFiles?.TryRemove(fileName);
		}

		#endregion Public Methods
	}
}
