/*
 * Writes audit entries to the injected logger for a document import session's lifecycle events,
 * each message beginning with the same template of event type, session, user and destination.
 * Pause, stop and resume log only that common part. Start and close first read the session's
 * entities through the storage service, blocking on the asynchronous call, and append counts to
 * the template. Start sums sizes and file counts over root entries, while close tallies non-folder
 * entries by their import state.
 */
using System.Linq;
using System.Threading;
using EnsureThat;
using NLog;
using ZentaNor.DocumentImport.Contracts.Interfaces;
using ZentaNor.DocumentImport.DAL.Models;
using ZentaNor.DocumentImport.DAL.Models.Enumerations;
using ZentaNor.DocumentImport.Interfaces;

namespace ZentaNor.DocumentImport.Infrastructure
{
	internal class AuditService : IAuditService
	{

		#region Constants

		/// <summary>
		/// NLog message template whose placeholders are filled by position: the event-type text
		/// first, then session ID, user ID and destination ID. Callers append further placeholders
		/// after these and pass their values in the same order.
		/// </summary>
		private const string CommonMessagePartFormat = "{eventType}, Session ID: {$sessionId}, User ID: {userId}, Destination ID: {destinationId}";

		#endregion

		#region Fields

		private readonly ILogger logger;
		private readonly IDocumentImportStorageService storageService;

		#endregion

		public AuditService(IDocumentImportStorageService storageService, ILogger logger)
		{
			this.logger = Ensure.Any.IsNotNull(logger, nameof(logger));
			this.storageService = Ensure.Any.IsNotNull(storageService, nameof(storageService));
		}

		public void LogSessionPaused(DocumentImportSessionEntity importSession)
		{
			LogCommonMessage(importSession, "Session paused");
		}

		public void LogSessionStopped(DocumentImportSessionEntity importSession)
		{
			LogCommonMessage(importSession, "Session stopped");
		}

		public void LogSessionResumed(DocumentImportSessionEntity importSession)
		{
			LogCommonMessage(importSession, "Session resumed");
		}


		public void LogSessionStarted(DocumentImportSessionEntity importSession)
		{
			// A default token cannot be cancelled, so the read below always runs to completion;
			// take of int.MaxValue asks for every matching entry in one call.
			var cancellationToken = default(CancellationToken);

			var documents = storageService
				.GetSessionEntitiesAsync(importSession.UserId, importSession.Id, x => x.ParentId == null, cancellationToken, take: int.MaxValue)
				.GetAwaiter().GetResult();

			// Only entries with no parent were fetched, so these totals come from each root
			// entry's own FilesCount and Size rather than from walking its children; an empty
			// session logs 0 and 0.
			var filesCount = documents.Sum(x => x.FilesCount);
			var totalSize = documents.Sum(x => x.Size);

			logger.Info(CommonMessagePartFormat + ", Documents count: {$filesCount}, Documents total size (bytes): {$totalSize}", "Session started",
				importSession.Id, importSession.UserId, importSession.DestinationId, filesCount, totalSize);
		}

		public void LogSessionClosed(DocumentImportSessionEntity importSession)
		{
			var (uploadedCount, failedCount, cancelledCount) = GetItemsCounts(importSession);

			logger.Info(CommonMessagePartFormat +
				", Successfully uploaded documents: {$uploadedFilesCount}, Failed documents: {$failedFilesCount}, Cancelled documents: {$cancelledFilesCount}",
				"Session closed", importSession.Id, importSession.UserId, importSession.DestinationId, uploadedCount, failedCount, cancelledCount);
		}

		#region Private

		/// <summary>
		/// Logs common audit message
		/// </summary>
		private void LogCommonMessage(DocumentImportSessionEntity importSession, string logType)
		{
			logger.Info(CommonMessagePartFormat, logType, importSession.Id, importSession.UserId, importSession.DestinationId);
		}

		private (long uploadedCount, long failedCount, long cancelledCount) GetItemsCounts(DocumentImportSessionEntity importSession)
		{
			long uploadedCount = 0;
			long failedCount = 0;
			long cancelledCount = 0;

			var cancellationToken = default(CancellationToken);

			var documents = storageService
				.GetSessionEntitiesAsync(importSession.UserId, importSession.Id, _ => true, cancellationToken, take: int.MaxValue).GetAwaiter().GetResult();

			// Folders are skipped, and only Failed, Canceled and Completed files are counted. Any
			// other state is ignored, so the three totals can add up to fewer than the files: 3
			// Completed, 1 Failed and 1 in another state gives (3, 1, 0).
			foreach (var fileSystemEntryEntity in documents.Where(x => !x.IsFolder))
			{
				switch (fileSystemEntryEntity.State)
				{
					case ImportEntryState.Failed:
						failedCount++;
						continue;

					case ImportEntryState.Canceled:
						cancelledCount++;
						continue;

					case ImportEntryState.Completed:
						uploadedCount++;
						continue;

					default:
						continue;
				}
			}

			return (uploadedCount, failedCount, cancelledCount);
		}

		#endregion

	}
}
