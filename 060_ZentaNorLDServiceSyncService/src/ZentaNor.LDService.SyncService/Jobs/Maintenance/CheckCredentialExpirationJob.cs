/*
 * Finds stored credentials that need an expiration notice and queues one email job for each of
 * them. It first reads the notification cutoff from the helper. It then loads the matching
 * credentials through one storage context, which is closed before any job is queued. Finally it
 * passes each credential Id to SendExpiredEmailJob through the base class's EnqueueJob.
 */
using System.Collections.Generic;
using System.Linq;
using Hangfire;
using ZentaNor.LDService.Common.Annotations;
using ZentaNor.LDService.Common.Helpers;
using ZentaNor.LDService.Common.Logger;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models;
using ZentaNor.LDService.SyncService.Infrastructure.Interfaces;
using ZentaNor.LDService.SyncService.JobFilters;
using Resource = ZentaNor.LDService.SyncService.Properties.Resource;

namespace ZentaNor.LDService.SyncService.Jobs.Maintenance
{
	[DisableConcurrentResourceExecution(nameof(CheckCredentialExpirationJob), 0, OnDistributedLockTimeout = DistributedLockTimeoutAction.Delete)]
	[DeleteOnFail]
	internal sealed class CheckCredentialExpirationJob : BaseServiceJob
	{
		public CheckCredentialExpirationJob([NotNull] IStorageContextFactory contextFactory,
											[NotNull] IBackgroundJobClient backgroundJobClient,
											[NotNull] ILoggerProvider loggerProvider)
			: base(contextFactory, backgroundJobClient, loggerProvider)
		{
		}

		[Queue("forcesync")]
		[DisplayNameResource(nameof(Resource.CheckUserExpiredCredentialsJobDisplayName))]
		public void Execute(IJobCancellationToken cancellationToken)
		{
			Logger.Debug(Resource.JobStartedLogMessage, Resource.CheckUserExpiredCredentialsJobDisplayName);
			var notificationDateTime = CredentialExpirationNotificationHelper.GetExpirationNotificationDateTimeUtc();

			List<Credentials> expiredCredentialsToNotify;
			using (var context = StorageContextFactory.GetStorageContext())
			{
				// Selects credentials that are not marked removed and whose refresh token is
				// either flagged invalid or was last updated before the cutoff; ToList runs the
				// query while the context is still open.
				expiredCredentialsToNotify = context.Credentials
					.Where(s => !s.IsRemoved &&
					(s.IsInvalidRefreshToken || s.RefreshTokenUpdatedUtc < notificationDateTime))
					.ToList();
			}

			foreach (var credential in expiredCredentialsToNotify)
			{
				// Checked before each enqueue, so a cancelled run stops partway and the jobs
				// already queued stay queued.
				cancellationToken.ThrowIfCancellationRequested();

				var title = string.Format(Resource.SendEmailForExpiredCredentialsJobDisplayName, credential.Id);
				EnqueueJob<SendExpiredEmailJob>(title, job => job.Execute(credential.Id, JobCancellationToken.Null));
			}

			Logger.Debug(Resource.JobFinishedLogMessage, Resource.CheckUserExpiredCredentialsJobDisplayName);
		}
	}
}
