/*
 * Starts lookup synchronization for every repository that has an active cabinet, unless
 * synchronization is paused. Inside one storage context it loads the enabled repositories and the
 * attribute definitions that use lookups in those repositories. It then gives each definition a
 * sync session tagged with a single new id and saves. After the context is closed it logs the
 * repositories that have no active cabinet. Last, it enqueues one job per definition: the
 * non-linked job with a count of 5000 and the linked job with a count of 500.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using EnsureThat;
using Hangfire;
using Hangfire.Server;
using ZentaNor.LDService.Common;
using ZentaNor.LDService.Common.Annotations;
using ZentaNor.LDService.Common.Logger;
using ZentaNor.LDService.Persistence;
using ZentaNor.LDService.Persistence.LdServiceStorageContext;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models;
using ZentaNor.LDService.SyncService.Infrastructure.Extensions;
using ZentaNor.LDService.SyncService.Infrastructure.Interfaces;
using ZentaNor.LDService.SyncService.JobFilters;
using R = ZentaNor.LDService.SyncService.Properties.Resource;

namespace ZentaNor.LDService.SyncService.Jobs.Lookup
{
   /// <summary>
   ///    A job, which synchronizes lookup tables
   /// </summary>
   [DisableConcurrentResourceExecution(nameof(SynchronizeLookupTablesJob), 0, OnDistributedLockTimeout = DistributedLockTimeoutAction.Delete)]
   [DeleteOnFail]
   internal sealed class SynchronizeLookupTablesJob : BaseServiceJob
   {
      private readonly IServiceSettingsManager serviceSettingsManager;

      /// <summary>
      /// Throws if the settings manager is null; the other dependencies go to the base class.
      /// </summary>
      public SynchronizeLookupTablesJob([NotNull] IStorageContextFactory contextFactory,
                                        [NotNull] IBackgroundJobClient backgroundJobClient,
                                        [NotNull] IServiceSettingsManager serviceSettingsManager,
                                        [NotNull] ILoggerProvider loggerProvider)
         : base(contextFactory, backgroundJobClient, loggerProvider)
      {
         EnsureArg.IsNotNull(serviceSettingsManager);
         this.serviceSettingsManager = serviceSettingsManager;
      }

      /// <summary>
      /// Hangfire runs this only on workers that listen to the synchronization queue.
      /// </summary>
      [Queue("synchronization")]
      [DisplayNameResource(nameof(Properties.Resource.SynchronizeLookupTablesJobDisplayName))]
      public void Execute(IJobCancellationToken cancellationToken)
      {
         Logger.Debug(Properties.Resource.JobStartedLogMessage, R.SynchronizeLookupTablesJobDisplayName);

         // A paused service returns before any database work or enqueuing.
         if (serviceSettingsManager.IsSynchronizationPaused(Logger))
         {
            return;
         }

         // Declared outside the using block and filled with ToList, so the loops after the context
         // is disposed still have data.
         List<Repository>               repositories;
         List<ProfileAttributeDefinition> definitions;
         using (var context = StorageContextFactory.GetStorageContext())
         {
            repositories = context.EnabledRepositoriesWithCabinets().ToList();
            var repoIdsWithActiveCabinets = repositories
                                           .Where(r => r.Cabinets.Any(IsActiveCabinet))
                                           .Select(e => e.Id)
                                           .ToList();

            // When no repository has an active cabinet, the definitions query is skipped and the
            // list is empty, so no jobs are enqueued.
            definitions = repoIdsWithActiveCabinets.Any()
                             ? context.ProfileAttributeDefinitions.Where(definition => definition.UseLookup
                                                                                       && repoIdsWithActiveCabinets.Contains(definition.RepositoryId)).ToList()
                             : new List<ProfileAttributeDefinition>();

            // One id is shared by all sessions started in this run.
            var sessionId = System.Guid.NewGuid();
            foreach (var definition in definitions)
            {
               SynchronizeLookupHelper.CreateSyncSessionIfNeeded(context, definition, sessionId);
            }

            // Saved before any job is enqueued, so the enqueued jobs can read the sessions created
            // here.
            context.SaveChanges();
         }

         // All is true for an empty cabinet list, so repositories with no cabinets are logged here
         // as well.
         foreach (var loggingRepository in repositories.Where(r => r.Cabinets.All(c => !IsActiveCabinet(c))))
         {
            Logger.Debug(Properties.Resource.JobNoCabinetsForRepositoryFoundMessage, loggingRepository.Name, loggingRepository.Id);
         }

         foreach (var attributeDefinition in definitions.Where(definition => definition.Linked == null))
         {
            // Cancellation stops further enqueuing; jobs already enqueued remain queued.
            cancellationToken.ThrowIfCancellationRequested();
            // JobCancellationToken.Null is a placeholder that Hangfire replaces with the real
            // token when the job runs.
            EnqueueJob<SynchronizeNotLinkedLookupJob>(job =>
                                                         job.Execute(attributeDefinition.RepositoryId, attributeDefinition.AttributeId, 5000,
                                                                     JobCancellationToken.Null));
         }

         foreach (var attributeDefinition in definitions.Where(definition => definition.Linked != null))
         {
            cancellationToken.ThrowIfCancellationRequested();
            EnqueueJob<SynchronizeLinkedLookupJob>(job =>
                                                      job.Execute(attributeDefinition.RepositoryId, attributeDefinition.AttributeId, 500,
                                                                  JobCancellationToken.Null));
         }

         Logger.Debug(Properties.Resource.JobFinishedLogMessage, R.SynchronizeLookupTablesJobDisplayName);
      }
   }
}
