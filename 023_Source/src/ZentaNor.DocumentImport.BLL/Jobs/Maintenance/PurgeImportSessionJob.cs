/*
 * Purges an import session: it removes the session's documents through the cleanup helper, deletes
 * their database rows, and finally deletes the session's remaining entities and, when flagged, the
 * session itself. After loading the session, it prepares the helper's envelope removal method,
 * cleans up the uploader and discards rows that need no removal. It then keeps fetching a batch of
 * the remaining rows, removing each document and deleting its row, until a fetch comes back empty
 * or cancellation is requested. Failed removals are written to the session's CSV report through a
 * maintenance logger whose NLog target exists only while the job runs. Every path returns false.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using EnsureThat;
using ZentaNor.DocumentImport.Configuration;
using ZentaNor.DocumentImport.Contracts.Interfaces;
using ZentaNor.DocumentImport.DAL.Models;
using ZentaNor.DocumentImport.DAL.Models.Enumerations;
using ZentaNor.DocumentImport.Interfaces;
using ZentaNor.DocumentImport.Models;
using ZentaNor.DocumentUploader.Contracts.Interfaces;
using NLog;
using ILogger = NLog.ILogger;

namespace ZentaNor.DocumentImport.Jobs.Maintenance
{
	internal class PurgeImportSessionJob : Interfaces.IJob
	{
		private readonly IDocumentUploaderCleanupService documentUploaderCleanupService;
		private readonly PurgeDocumentsConfiguration configuration;
		private readonly IDocumentImportStorageService storageService;
		private readonly IDocumentCleanupHelper documentCleanupHelper;
		private readonly ILogger logger;
		private readonly IFileSystemOperationWrapper fileSystemOperationWrapper;

		public PurgeImportSessionJob(PurgeDocumentsConfiguration configuration, IDocumentImportStorageService storageService,
			IDocumentCleanupHelper documentCleanupHelper, ILogger logger, IFileSystemOperationWrapper fileSystemOperationWrapper,
			IDocumentUploaderCleanupService documentUploaderCleanupService)
		{
			this.documentUploaderCleanupService = Ensure.Any.IsNotNull(documentUploaderCleanupService, nameof(documentUploaderCleanupService));
			this.configuration = Ensure.Any.IsNotNull(configuration, nameof(configuration));
			this.storageService = Ensure.Any.IsNotNull(storageService, nameof(storageService));
			this.documentCleanupHelper = Ensure.Any.IsNotNull(documentCleanupHelper, nameof(documentCleanupHelper));
			this.logger = Ensure.Any.IsNotNull(logger, nameof(logger));
			this.fileSystemOperationWrapper = Ensure.Any.IsNotNull(fileSystemOperationWrapper, nameof(fileSystemOperationWrapper));
		}

		public async Task<bool> ExecuteAsync(EnqueuedImportJobModel jobModel)
		{
			Ensure.Any.IsNotNull(jobModel, nameof(jobModel));

			logger.Trace($"Reading session entity {jobModel.EntityId} from the database.");
			var session = await storageService.GetSessionAsync(jobModel.UserId, jobModel.EntityId, jobModel.CancellationContext.Token).ConfigureAwait(false);

			if (session == null)
			{
				logger.Warn($"{jobModel.JobType}: Session entity {jobModel.EntityId} is missing in the database.");
				return false;
			}

			using (var maintenanceLogger = MaintenanceLogger.Create(session.ReportsFolderPath, fileSystemOperationWrapper))
			{
				// Called once before any document is removed, so the helper has settled how
				// envelopes are removed for the destination cabinet before RemoveDocumentAsync
				// runs.
				await documentCleanupHelper.DetermineEnvelopeRemoveMethodAsync(session.DestinationCabinetId, jobModel.CancellationContext.Token).ConfigureAwait(false);

				documentUploaderCleanupService.Cleanup(jobModel.SessionId.ToString());

				logger.Trace($"Deleting session {session.Id} entities that should not be purged.");
				// The rows kept are non-folder entries whose envelope was created
				// (IsEnvelopeCreated exactly true, not null) and whose state is not Completed.
				// Only these go through the removal loop below.
				var deletedCount = await storageService.DeleteSessionEntitiesAsync(session.UserId, session.Id,
					e => e.IsFolder || e.IsEnvelopeCreated != true || e.State == ImportEntryState.Completed,
					jobModel.CancellationContext.Token).ConfigureAwait(false);
				logger.Debug($"Deleted {deletedCount} entities for session {session.Id}.");

				do
				{
					if (jobModel.CancellationContext.IsCancellationRequested)
					{
						logger.Debug($"Cancel cleaning session {session.Id}.");
						return false;
					}

					// No filter is passed, so each fetch returns up to the batch size of whatever
					// rows remain. The loop makes progress only because every fetched row is
					// deleted in the finally block below.
					var sessionDocuments = (await storageService.GetSessionEntitiesAsync(session.UserId, session.Id,
						jobModel.CancellationContext.Token, take: configuration.GetDocumentsBatchSize).ConfigureAwait(false)).ToList();

					if (!sessionDocuments.Any())
					{
						// If no documents were found -> let's delete the session itself
						await DeleteSessionAsync(session, jobModel.CancellationContext.Token).ConfigureAwait(false);
						maintenanceLogger.LogSessionFinished(session.Id);

						return false;
					}

					foreach (var document in sessionDocuments)
					{
						using (ScopeContext.PushNestedState($"Removing document {document.Id}"))
						{
							if (jobModel.CancellationContext.IsCancellationRequested)
							{
								logger.Trace($"Cancel removing document {document.Id}");
								return false;
							}

							try
							{
								var removeDocumentResult = await documentCleanupHelper
									.RemoveDocumentAsync(document, jobModel.CancellationContext.Token)
									.ConfigureAwait(false);

								// A removal that reports its failure in the result gets a report
								// row, whereas one that throws is logged only to the application
								// log below.
								if (removeDocumentResult.Exception != null)
								{
									logger.Trace($"Document {document.Id} ({document.DocumentId}) removal failed: {removeDocumentResult.Exception.Message}");
									maintenanceLogger.Log(removeDocumentResult);
								}
							}
							catch (Exception e)
							{
								logger.Error(e, $"Failed to remove document {document.Id}.");
							}
							finally
							{
								// Runs whether removal succeeded, failed or threw, so each
								// document is attempted once and its row is gone before the next
								// batch is fetched. An exception from this delete leaves the job.
								await storageService.DeleteEntityAsync(document.Id, jobModel.CancellationContext.Token).ConfigureAwait(false);
								logger.Trace($"Document {document.Id} was removed from the database.");
							}
						}
					}
				} while (!jobModel.CancellationContext.IsCancellationRequested);
			}
			return false;
		}

		private async Task DeleteSessionAsync(DocumentImportSessionEntity session, System.Threading.CancellationToken cancellationToken)
		{
			logger.Trace($"Deleting session {session.Id} entities.");
			var deletedCount = await storageService.DeleteSessionEntitiesAsync(session.UserId, session.Id, cancellationToken).ConfigureAwait(false);
			logger.Debug($"Deleted {deletedCount} entities for session {session.Id}.");

			// Entities are deleted unconditionally, but the session row is deleted only when
			// ShouldBeDeleted is set. A false result from the delete means no such session row was
			// found.
			if (session.ShouldBeDeleted)
			{
				logger.Trace($"Deleting finished session {session.Id}.");

				if (await storageService.DeleteSessionAsync(session.UserId, session.Id, cancellationToken).ConfigureAwait(false))
				{
					logger.Debug($"Deleted session {session.Id}.");
				}
				else
				{
					logger.Warn($"Session {session.Id} was not found in the database.");
				}
			}
		}
	}
}
