/*
 * Sends one expiration-warning email for a single stored credential, run as a background job with
 * the credential's id as its argument. Execute loads the credential through the identity manager
 * and stops, with a debug log, if it is missing, removed, or neither marked invalid nor about to
 * expire. Otherwise it checks for cancellation and hands the credential's id, host name, user
 * display name and invalid flag to the email service. Start and finish are logged under a display
 * name built from the credential id.
 */
using EnsureThat;
using Hangfire;
using ZentaNor.LDService.Common.Annotations;
using ZentaNor.LDService.Common.Helpers;
using ZentaNor.LDService.Common.Logger;
using ZentaNor.LDService.Dashboard.Services;
using ZentaNor.LDService.Persistence;
using ZentaNor.LDService.SyncService.Infrastructure.Interfaces;
using ZentaNor.LDService.SyncService.JobFilters;
using ZentaNor.LDService.SyncService.Properties;

namespace ZentaNor.LDService.SyncService.Jobs.Maintenance
{
  [DisableConcurrentResourceExecution(nameof(SendExpiredEmailJob), 2)]
  [DeleteOnFail]
  internal sealed class SendExpiredEmailJob : BaseServiceJob
  {
    private readonly IIdentityManager identityManager;
    private readonly ISendEmailService emailService;

    public SendExpiredEmailJob([NotNull] IStorageContextFactory contextFactory, [NotNull] IBackgroundJobClient backgroundJobClient
      , [NotNull] IIdentityManager identityManager, [NotNull] ISendEmailService emailService, [NotNull] ILoggerProvider loggerProvider) : base(contextFactory, backgroundJobClient, loggerProvider)
    {
      EnsureArg.IsNotNull(identityManager);
      EnsureArg.IsNotNull(emailService);

      this.identityManager = identityManager;
      this.emailService = emailService;
    }

    [Queue("forcesync")]
    [DisplayNameResource(nameof(Resource.SendEmailForExpiredCredentialsJobDisplayName))]
    public void Execute(int credentialId, IJobCancellationToken cancellationToken)
    {
      var jobName = string.Format(Resource.SendEmailForExpiredCredentialsJobDisplayName, credentialId);
      Logger.Debug(Resource.JobStartedLogMessage, jobName);

      // A null result means the id no longer matches any credential, so the job ends quietly
      // instead of failing.
      var credentials = identityManager.GetCredentialsById(credentialId);
      if (credentials == null)
      {
        Logger.Debug(Resource.CredentialsWithIdWasNotFound, credentialId);
        return;
      }
      if (credentials.IsRemoved)
      {
        Logger.Debug(Resource.CredentialName_CredentialsWasRemoved, credentialId);
        return;
      }
      // An email is sent only if the refresh token is already invalid or the helper reports it as
      // close to expiry from its last update time; otherwise the credential is treated as
      // refreshed and the job exits.
      if (!credentials.IsInvalidRefreshToken && !CredentialExpirationNotificationHelper.IsAboutToExpire(credentials.RefreshTokenUpdatedUtc))
      {
        Logger.Debug(Resource.CredentialName_CredentialsWasUpdated, credentialId);
        return;
      }

      // This is the last cancellation point, so a cancelled job can still exit before the email
      // goes out; once sending starts, only the shutdown token passed below can interrupt it.
      cancellationToken.ThrowIfCancellationRequested();
      emailService.SendExpirationNotificationEmail(credentials.Id, credentials.HostSettings.Name, credentials.UserDisplayName, credentials.IsInvalidRefreshToken, cancellationToken.ShutdownToken);

      Logger.Debug(Resource.JobFinishedLogMessage, jobName);
    }
  }
}
