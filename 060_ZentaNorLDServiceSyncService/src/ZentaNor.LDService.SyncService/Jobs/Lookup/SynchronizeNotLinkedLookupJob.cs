/*
 * Copies one page of a not-linked lookup from the operational client into storage, and chains
 * itself until the lookup is exhausted. After the shared pre-check, it requests up to count items
 * starting at the session's Count. It then upserts each item, advances Count, and either finishes
 * the session or enqueues the next page.
 */
using System.Linq;
using Hangfire;
using ZentaNor.LDService.Common.Annotations;
using ZentaNor.LDService.Common.Logger;
using ZentaNor.LDService.Persistence;
using ZentaNor.LDService.Persistence.LdServiceStorageContext;
using ZentaNor.LDService.SyncService.Infrastructure.Extensions;
using ZentaNor.LDService.SyncService.Infrastructure.Interfaces;
using ZentaNor.LDService.SyncService.JobFilters;
using ZentaNor.LDService.SyncService.Properties;
using ResX = ZentaNor.LDService.SyncService.Properties.Resource;
using ZentaNor.Rest.Client.Enums;

namespace ZentaNor.LDService.SyncService.Jobs.Lookup {
  [DisableConcurrentResourceExecution(@"Lookup:{0}:{1}")]
  internal sealed class SynchronizeNotLinkedLookupJob : BaseSynchronizeLookupJob {
    private static readonly NdLookupColumnName[] lookupColumnsToFetch = {NdLookupColumnName.All};

    public SynchronizeNotLinkedLookupJob([NotNull] IStorageContextFactory contextFactory,
      [NotNull] IBackgroundJobClient backgroundJobClient,
      [NotNull] IServiceSettingsManager serviceSettingsManager,
      [NotNull] IOperationalDradaZosFactory clientsFactory,
      [NotNull] ILoggerProvider loggerProvider) : base(contextFactory, backgroundJobClient,
      serviceSettingsManager, clientsFactory, loggerProvider) { }

    [DisplayNameResource(nameof(ResX.SynchronizeNotLinkedLookupJobDisplayName))]
    public override void Execute(string repositoryId, int attributeId, int count,
                                 IJobCancellationToken cancellationToken) {
      var jobDisplayName = string.Format(ResX.SynchronizeNotLinkedLookupJobDisplayName, repositoryId, attributeId);
      
      Logger.Debug(ResX.JobStartedLogMessage, jobDisplayName);

      if (!TryGetAttributeDefinitionAndOperationalClient(
            repositoryId, attributeId, false, cancellationToken, out var attributeDefinition, out var operationalClient
          )) return;

      cancellationToken.ThrowIfCancellationRequested();

      // ToResultOrExceptionWithLog unwraps the response. The Hangfire ShutdownToken is passed on
      // so that a server shutdown can stop the request.
      var lookup = operationalClient.GetLookup(repositoryId, attributeId, null, null, NdLookupOrderByType.Default,
          lookupColumnsToFetch, attributeDefinition.SyncSession.Count, count, cancellationToken: cancellationToken.ShutdownToken)
                                    .ToResultOrExceptionWithLog(Logger);

      using (var context = StorageContextFactory.GetStorageContext()) {
        context.ProfileAttributeDefinitions.Attach(attributeDefinition);

        if (lookup.Items.Any()) {
          foreach (var item in lookup.Items) {
            cancellationToken.ThrowIfCancellationRequested();

            // Empty parents become null, so the match in UpdateLookup and the stored ParentKey
            // treat a missing parent the same way.
            if (string.IsNullOrEmpty(item.Parent)) item.Parent = null;
            UpdateLookup(context, attributeDefinition, item);
            // Count is both the progress and the next page offset: with count 100, a full page
            // raises it by 100, and the next job asks from that position.
            attributeDefinition.SyncSession.Count++;
          }

          context.SaveChanges();
        }

        // A short page ends the run. With count 100, a page of 100 items means more may follow, so
        // the job is enqueued again. A page of 37 items, or none, finishes the session and
        // schedules cleanup.
        var isSynchronizationFinished = lookup.Items.Count() < count;
        CloseSessionOrEnqueueSynchronizeLookupJob<SynchronizeNotLinkedLookupJob>(context, isSynchronizationFinished, count, attributeDefinition);
      }

      Logger.Debug(ResX.JobFinishedLogMessage, jobDisplayName);
    }
  }
}
