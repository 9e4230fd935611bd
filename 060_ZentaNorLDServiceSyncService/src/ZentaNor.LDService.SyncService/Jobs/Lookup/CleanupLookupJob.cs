/*
 * Deletes the lookup rows of an attribute that the finished sync session did not stamp with its
 * key, that is, rows missing from the latest full pass. It runs only when the definition is valid
 * and its SyncSession has a FinishedUtc, so a chain that is interrupted or still running never
 * loses rows it has not reached yet.
 */
using System.Linq;
using Hangfire;
using ZentaNor.LDService.Common.Annotations;
using ZentaNor.LDService.Common.Logger;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models;
using ZentaNor.LDService.SyncService.Infrastructure.Interfaces;
using ZentaNor.LDService.SyncService.JobFilters;
using ZentaNor.LDService.SyncService.Properties;
using Z.EntityFramework.Plus;
using ResX = ZentaNor.LDService.SyncService.Properties.Resource;

namespace ZentaNor.LDService.SyncService.Jobs.Lookup {
  /// <summary>
  /// Uses the same resource key pattern as SynchronizeNotLinkedLookupJob, so the filter can keep
  /// cleanup and synchronization of one attribute from overlapping.
  /// </summary>
  [DisableConcurrentResourceExecution(@"Lookup:{0}:{1}")]
  internal sealed class CleanupLookupJob : BaseServiceJob {
    public CleanupLookupJob([NotNull] IStorageContextFactory contextFactory,
      [NotNull] IBackgroundJobClient backgroundJobClient,
      [NotNull] ILoggerProvider loggerProvider) : base(contextFactory, backgroundJobClient,
        loggerProvider) { }


    [Queue(@"synchronization")]
    [DisplayNameResource(nameof(ResX.CleanupLookupJobDisplayName))]
    public void Execute(string repositoryId, int attributeId,
                        IJobCancellationToken cancellationToken) {
      ProfileAttributeDefinition attributeDefinition;
      var jobDisplayName = string.Format(ResX.CleanupLookupJobDisplayName, repositoryId, attributeId);

      Logger.Debug(ResX.JobStartedLogMessage, jobDisplayName);

      int deletedCount;

      using (var context = StorageContextFactory.GetStorageContext()) {
        attributeDefinition = SynchronizeLookupHelper.GetLookupDefinition(context, repositoryId, attributeId, Logger);

        if (attributeDefinition == null) return;

        if (attributeDefinition.SyncSession?.FinishedUtc == null) {
          Logger.Debug(ResX.CleanupLookupJobSynchronizationIsNotFinished, attributeId, repositoryId);
          return;
        }

        cancellationToken.ThrowIfCancellationRequested();

        // The Z.EntityFramework.Plus Delete call runs as a single batch statement in the database
        // without loading the rows. It returns the deleted count, which is logged beside the
        // session's Count.
        deletedCount = context.Lookups
                              .Where(l => l.ProfileAttributeDefinitionId == attributeDefinition.Id &&
                                          l.SyncSessionKey != attributeDefinition.SyncSession.Key)
                              .Delete();
      }

      Logger.Info(ResX.CleanupLookupJobRecordsCountMessage, attributeId, repositoryId,
                  attributeDefinition.SyncSession.Count, deletedCount);

      Logger.Debug(ResX.JobFinishedLogMessage, jobDisplayName);
    }
  }
}
