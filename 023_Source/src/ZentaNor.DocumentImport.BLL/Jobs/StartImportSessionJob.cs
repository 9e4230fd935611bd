/*
 * Starts the upload of an import session as one job type of the shared import job base, which
 * loads and updates the entity through the two overrides here. Execution returns at once for
 * sessions whose upload is finished, done or canceled. Otherwise it marks the session as importing
 * and queues its root entries. When the queuing result is zero, it marks the upload finished and
 * raises the session-upload-finished event.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EnsureThat;
using ZentaNor.DocumentImport.Configuration;
using ZentaNor.DocumentImport.Contracts.Interfaces;
using ZentaNor.DocumentImport.DAL.Models;
using ZentaNor.DocumentImport.DAL.Models.Enumerations;
using ZentaNor.DocumentImport.Extensions;
using ZentaNor.DocumentImport.Interfaces;
using ZentaNor.DocumentImport.Models;
using NLog;
using ILogger = NLog.ILogger;

namespace ZentaNor.DocumentImport.Jobs
{
	internal class StartImportSessionJob : ImportJobBase
	{
		protected override string EntityName { get; } = "session";

		public StartImportSessionJob(JobsConfiguration jobsConfiguration, IDocumentImportStorageService storageService,
			IImportManager importManager, ILogger logger, IDocumentImportEventManager eventManager)
			: base(jobsConfiguration, storageService, importManager, logger, eventManager)
		{

		}

		protected override async Task<IEntity> GetEntityAsync(string userId, Guid entryId, CancellationToken cancellationToken)
			=> await StorageService.GetSessionAsync(userId, entryId, cancellationToken).ConfigureAwait(false);

		protected override Task<bool> UpdateEntityAsync(IEntity entity, CancellationToken cancellationToken)
			=> StorageService.UpdateAsync((DocumentImportSessionEntity) entity, cancellationToken);

		protected override async Task ExecuteAsync(IEntity entity, EnqueuedImportJobModel jobModel, JobCancellationContext cancellationContext)
		{
			Ensure.Type.IsOfType(entity, typeof(DocumentImportSessionEntity), nameof(entity));
			var session = (DocumentImportSessionEntity) entity;

			if (IsImportCompleted(session))
			{
				Logger.Trace($"Session {session.Id} is in completed state: {session.State}.");
				return;
			}

			SetState(session, SessionState.ImportInProgress);

			// Only entries without a parent are read here and passed to EnqueueEntities.
			var sessionEntities = await StorageService.GetSessionEntitiesAsync(session.UserId, session.Id,
				e => e.ParentId == null, cancellationContext.Token).ConfigureAwait(false);

			var result = EnqueueEntities(sessionEntities, cancellationContext);

			// A zero result is treated as nothing left to upload, so the state goes straight from
			// ImportInProgress to UploadFinished within this call.
			if (result == 0)
			{
				SetState(session, SessionState.UploadFinished);

				// Raise SessionUpload finished
				EventManager.RaiseSessionUploadFinished(new Contracts.EventArgs.SessionUploadFinishedEventArgs
				{
					SessionId = entity.Id
				});

			}
		}

		private static bool IsImportCompleted(DocumentImportSessionEntity entity)
		{
			return entity.State == SessionState.UploadFinished || entity.State == SessionState.Done || entity.State == SessionState.Canceled;
		}

		private void SetState(DocumentImportSessionEntity entity, SessionState newState)
		{
			// Setting the current state again does nothing and logs nothing. The change is made on
			// the in-memory entity only, with no storage call here.
			if (entity.State == newState)
			{
				return;
			}

			Logger.Trace($"Transferring state for {EntityName} {entity.Id} from {entity.State} to {newState}.");
			entity.State = newState;
		}
	}
}
