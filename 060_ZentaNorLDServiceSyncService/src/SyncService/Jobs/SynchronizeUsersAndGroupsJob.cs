/*
 * Schedules user, group and cabinet-membership synchronization as separate background jobs for
 * each enabled repository that has at least one active cabinet. The job reads repositories from
 * storage once, logs those without active cabinets, and enqueues work for the rest. For each such
 * repository the group job continues the user job, and cabinet jobs are enqueued independently.
 */
using System.Linq;
using EnsureThat;
using Hangfire;
using ZentaNor.LDService.Common.Annotations;
using ZentaNor.LDService.Common.Logger;
using ZentaNor.LDService.Persistence;
using ZentaNor.LDService.Persistence.LdServiceStorageContext;
using ZentaNor.LDService.SyncService.Infrastructure.Extensions;
using ZentaNor.LDService.SyncService.Infrastructure.Interfaces;
using ZentaNor.LDService.SyncService.JobFilters;
using ZentaNor.LDService.SyncService.Properties;


namespace ZentaNor.LDService.SyncService.Jobs
{
    [DisableConcurrentResourceExecution("SynchronizeUsersAndGroupsJob", 0, OnDistributedLockTimeout = DistributedLockTimeoutAction.Delete)]
    [DeleteOnFail]
    internal sealed class SynchronizeUsersAndGroupsJob: BaseServiceJob
    {
        private readonly IServiceSettingsManager serviceSettingsManager;

        public SynchronizeUsersAndGroupsJob(
            [NotNull]IStorageContextFactory contextFactory,
            [NotNull]IBackgroundJobClient backgroundJobClient,
            [NotNull] IServiceSettingsManager serviceSettingsManager,
            [NotNull] ILoggerProvider loggerProvider) : base(contextFactory, backgroundJobClient, loggerProvider)
        {
            EnsureArg.IsNotNull(serviceSettingsManager);

            this.serviceSettingsManager = serviceSettingsManager;
        }

        [Queue("synchronization")]
        [DisplayNameResource(nameof(Resource.SynchronizeUsersAndGroupsJobDisplayName))]
        public void Execute(IJobCancellationToken cancellationToken)
        {
            Logger.Debug(Resource.JobStartedLogMessage, Resource.SynchronizeUsersAndGroupsJobDisplayName);

            // When synchronization is paused the job returns before touching storage, so only the
            // start message is logged.
            if (this.serviceSettingsManager.IsSynchronizationPaused(Logger))
            {
                return;
            }

            System.Collections.Generic.List<ZentaNor.LDService.Persistence.LdServiceStorageContext.Models.Repository> repositories;
            using (var context = this.StorageContextFactory.GetStorageContext())
            {
                // ToList runs inside the using block, so the loops below work on loaded objects
                // rather than the disposed context.
                repositories = context.EnabledRepositoriesWithCabinets().ToList();
            }

            // All returns true for an empty cabinet list, so a repository with zero cabinets is
            // logged here and skipped by the next loop.
            foreach (var r in repositories.Where(r => r.Cabinets.All(c => !IsActiveCabinet(c))))
            {
                Logger.Debug(Resource.JobNoCabinetsForRepositoryFoundMessage, r.Name, r.Id);
            }

            foreach (var repository in repositories.Where(r => r.Cabinets.Any(IsActiveCabinet)))
            {
                // Checked once per repository; jobs already enqueued for earlier repositories stay
                // queued when cancellation is requested.
                cancellationToken.ThrowIfCancellationRequested();

                var synchronizeRepositoryUsersJobId =
                    EnqueueJob<SynchronizeRepositoryUsersJob>(j => j.Execute(repository.Id, JobCancellationToken.Null));

                // OnAnyFinishedState starts group synchronization after the user job finishes,
                // even if that job failed.
                ContinueWith<SynchronizeRepositoryGroupsJob>(
                    synchronizeRepositoryUsersJobId, 
                    string.Format(Resource.SynchronizeRepositoryGroupsJobDisplayName, repository.Id),
                    j => j.Execute(repository.Id, JobCancellationToken.Null),
                    JobContinuationOptions.OnAnyFinishedState);

                foreach (var cabinet in repository.Cabinets.Where(IsActiveCabinet))
                {
                    // These jobs are not chained to the user or group jobs, so nothing orders them
                    // relative to that pair.
                    EnqueueJob<SynchronizeCabinetMembershipJob>(j => j.Execute(cabinet.Id, JobCancellationToken.Null));
                }
            }

            Logger.Debug(Resource.JobFinishedLogMessage, Resource.SynchronizeUsersAndGroupsJobDisplayName);
        }
    }
}
