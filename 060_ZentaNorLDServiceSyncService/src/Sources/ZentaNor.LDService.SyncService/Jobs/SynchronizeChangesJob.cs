/*
 * Runs as a scheduled job that reads the active cabinets once, checks for each repository whether
 * synchronization is enabled remotely, and queues follow-up jobs for each cabinet that may still
 * run. Both public entry points log and then call the private Execute, which differ only in the
 * force flag. Execute groups cabinets by RepositoryId, and
 * CheckIfRepositoryEnabledAndPauseCabinetsIfNeeded saves the repository's IsEnabled flag and
 * pauses its cabinets when it is disabled. HasAdminRights can also pause a cabinet. Membership
 * lookups are cached per credentials id for as long as the job instance lives, so cabinets that
 * share credentials make one remote call.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using EnsureThat;
using Hangfire;
using ZentaNor.LDService.Common;
using ZentaNor.LDService.Common.Annotations;
using ZentaNor.LDService.Common.Helpers;
using ZentaNor.LDService.Common.Logger;
using ZentaNor.LDService.Persistence;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models;
using ZentaNor.LDService.SyncService.Infrastructure;
using ZentaNor.LDService.SyncService.Infrastructure.Extensions;
using ZentaNor.LDService.SyncService.Infrastructure.Interfaces;
using ZentaNor.LDService.SyncService.Infrastructure.Rest;
using ZentaNor.LDService.SyncService.JobFilters;
using ZentaNor.Rest.Client;
using NLog;

namespace ZentaNor.LDService.SyncService.Jobs
{
    [DisableConcurrentResourceExecution("SynchronizeChangesJob", 0, OnDistributedLockTimeout = DistributedLockTimeoutAction.Delete)]
    [DeleteOnFail]
    internal sealed class SynchronizeChangesJob : BaseServiceJob
    {
        private readonly IServiceSettingsManager             serviceSettingsManager;
        private readonly IOperationalDradaZosFactory         operationalDradaZosFactory;
        /// <summary>
        /// Keyed by credentials id and never cleared inside this class. Only non-null memberships
        /// are stored.
        /// </summary>
        private readonly Dictionary<int, NdUserMembership>    userMembershipCache = new Dictionary<int, NdUserMembership>();

        public SynchronizeChangesJob([NotNull] IStorageContextFactory contextFactory, [NotNull] IBackgroundJobClient backgroundJobClient,
                                     [NotNull] IServiceSettingsManager serviceSettingsManager,
                                     [NotNull] IOperationalDradaZosFactory operationalDradaZosFactory,
                                     [NotNull] ILoggerProvider loggerProvider) : base(contextFactory, backgroundJobClient, loggerProvider)
        {
            Ensure.Any.IsNotNull(serviceSettingsManager, nameof(serviceSettingsManager));
            Ensure.Any.IsNotNull(operationalDradaZosFactory, nameof(operationalDradaZosFactory));

            this.serviceSettingsManager = serviceSettingsManager;
            this.operationalDradaZosFactory = operationalDradaZosFactory;
        }

        [Queue("forcesync")]
        [DisplayNameResource(nameof(Properties.Resource.ForcedSynchronizeChangesDisplayName))]
        public void ExecuteForce([NotNull] IJobCancellationToken cancellationToken)
        {
            Ensure.Any.IsNotNull(cancellationToken, nameof(cancellationToken));

            Logger.Debug(Properties.Resource.JobStartedLogMessage, Properties.Resource.ForcedSynchronizeChangesDisplayName);
            Execute(true, cancellationToken);
            Logger.Debug(Properties.Resource.JobFinishedLogMessage, Properties.Resource.ForcedSynchronizeChangesDisplayName);
        }

        [Queue("synchronization")]
        [DisplayNameResource(nameof(Properties.Resource.SynchronizeChangesDisplayName))]
        public void Execute([NotNull] IJobCancellationToken cancellationToken)
        {
            Ensure.Any.IsNotNull(cancellationToken, nameof(cancellationToken));

            Logger.Debug(Properties.Resource.JobStartedLogMessage, Properties.Resource.SynchronizeChangesDisplayName);
            Execute(false, cancellationToken);
            Logger.Debug(Properties.Resource.JobFinishedLogMessage, Properties.Resource.SynchronizeChangesDisplayName);
        }

        private void Execute(bool force, IJobCancellationToken cancellationToken)
        {
            // A global pause returns before any database read or enqueue happens.
            if (serviceSettingsManager.IsSynchronizationPaused(Logger))
            {
                return;
            }

            List<Cabinet> cabinetsAtStart;
            using (var context = StorageContextFactory.GetStorageContext())
            {
                // Repository and RawSyncStatus are included and the query is materialized with
                // ToList before the context is disposed, because later code reads
                // cabinet.Repository outside this context.
                cabinetsAtStart = context.Cabinets.Include(c => c.Repository).Include(c => c.RawSyncStatus).Where(IsActiveCabinetExpression).ToList();
            }

            // Each group has at least one cabinet, so the First call in the check below cannot
            // fail. For example, cabinets 1 and 2 in repository A and cabinet 3 in repository B
            // give two remote enablement checks.
            foreach (var repositoryCabinetsGroup in cabinetsAtStart.GroupBy(c => c.RepositoryId))
            {
                CheckIfRepositoryEnabledAndPauseCabinetsIfNeeded(repositoryCabinetsGroup, cancellationToken, out var isValsaLiaEnabledForRepository);

                if (isValsaLiaEnabledForRepository)
                {
                    // The filter reads the same in-memory Settings objects that the check may have
                    // changed. Where is evaluated lazily, so a pause set by HasAdminRights on one
                    // cabinet never affects cabinets already visited.
                    foreach (var cabinet in repositoryCabinetsGroup.Where(c => !c.Settings.IsSynchronizationPaused))
                    {
                        // When the environment flag is off, the short-circuit skips the admin
                        // check and its remote call entirely.
                        if (!EnvironmentHelper.EnableCheckCabinetAdminRights || HasAdminRights(cabinet, cancellationToken))
                        {
                            cancellationToken.ThrowIfCancellationRequested();
                            // JobCancellationToken.Null is only a placeholder in the enqueued
                            // expression; Hangfire supplies the real token when the job runs.
                            this.EnqueueJob<SynchronizeCabinetProfileAttributesJob>(
                                $"{nameof(SynchronizeCabinetProfileAttributesJob)} cabinet {cabinet.Id}",
                                job => job.Execute(cabinet.Id, JobCancellationToken.Null));
                            this.EnqueueJob<SynchronizeCabinetMembershipJob>(
                                job => job.Execute(cabinet.Id, JobCancellationToken.Null));

                            // The forced and normal variants use the same display name, so only
                            // the invoked method differs.
                            string cabinetJobDefaultName = $"{nameof(SynchronizeCabinetJob)} cabinet {cabinet.Id}";

                            if (force)
                            {
                                this.EnqueueJob<SynchronizeCabinetJob>(
                                    cabinetJobDefaultName,
                                    job => job.ExecuteForce(cabinet.Id, JobCancellationToken.Null));
                            }
                            else
                            {
                                this.EnqueueJob<SynchronizeCabinetJob>(
                                    cabinetJobDefaultName,
                                    job => job.Execute(cabinet.Id, JobCancellationToken.Null));
                            }

                            // The raw cabinet job is queued only while a sync session is open for
                            // this cabinet.
                            if (SynchronizeRawCabinetJob.IsSyncSessionOpened(cabinet))
                            {
                                this.EnqueueJob<SynchronizeRawCabinetJob>(
                                    job => job.Execute(cabinet.Id, JobCancellationToken.Null));
                            }
                        }
                    }
                }
            }
        }

        private void CheckIfRepositoryEnabledAndPauseCabinetsIfNeeded(
            [NotNull] IGrouping<string, Cabinet> repositoryCabinetsGroup,
            [NotNull] IJobCancellationToken cancellationToken,
            out bool isValsaLiaEnabledForRepository)
        {
            // The first cabinet's CredentialsId and Repository are used for the whole group.
            var cabinet = repositoryCabinetsGroup.First();
            var repository = cabinet.Repository;

            cancellationToken.ThrowIfCancellationRequested();
            IOperationalDradaZoAdapter dradaZo = operationalDradaZosFactory.GetOperationalDradaZoForCredentials(cabinet.CredentialsId);
            isValsaLiaEnabledForRepository = dradaZo.IsValsaLiaEnabledForRepository(repository.Id, repository.Name, Logger);
            bool shouldLogRepositoryDisabled = !isValsaLiaEnabledForRepository && repository.IsEnabled;

            var cabinetsDisabled = new List<Cabinet>();
            using (var context = StorageContextFactory.GetStorageContext())
            {
                // The repository came from a context that has been disposed, so it is attached
                // before the assignment to let this context track the change.
                context.Repositories.Attach(repository);
                repository.IsEnabled = isValsaLiaEnabledForRepository;
                if (!isValsaLiaEnabledForRepository)
                {
                    foreach (var notPausedCabinet in repositoryCabinetsGroup.Where(c => !c.Settings.IsSynchronizationPaused))
                    {
                        notPausedCabinet.Settings.IsSynchronizationPaused = true;
                        cabinetsDisabled.Add(notPausedCabinet);
                    }
                }

                // Saves even when the repository is enabled, so IsEnabled = true is persisted as
                // well.
                context.SaveChanges();
            }

            if (shouldLogRepositoryDisabled)
            {
                Logger.Warn(Properties.Resource.RepositoryIsNotEnabledForSynchronization, repository.Name, repository.Id);
            }
            // One warning is written per cabinet paused here, tagged with the cabinet id. Cabinets
            // that were already paused get no warning.
            foreach (var cabinetDisabled in cabinetsDisabled)
            {
                Logger.Log(cabinetDisabled.Id, null, LogLevel.Warn,
                           string.Format(Properties.Resource.RepositoryIsNotEnabledForSynchronizationCabinetIsPaused,
                                         repository.Name, repository.Id));
            }
        }

        /// <summary>
        /// Returns true when the membership lookup throws, so a failed call never pauses a cabinet.
        /// Returns false only when rights are missing; it tries to pause the cabinet first and
        /// returns false even if saving the pause fails.
        /// </summary>
        private bool HasAdminRights([NotNull] Cabinet cabinet, [NotNull] IJobCancellationToken cancellationToken)
        {
            NdUserMembership userMembership;
            try
            {
                userMembership = GetUserMembershipInfoForCredentials(cabinet.CredentialsId, cancellationToken);
            }
            catch (Exception ex)
            {
                Logger.Log(cabinet.Id, null, LogLevel.Debug, ex, Properties.Resource.CannotGetRestCallToCheckCabinetAdminRights);
                return true;
            }

            // A positive rights check returns before any database work.
            if (RestHelper.HasAdminRightsForCabinet(userMembership, cabinet.Id))
            {
                return true;
            }

            try
            {
                using (var context = StorageContextFactory.GetStorageContext())
                {
                    // The cabinet is attached so the pause flag is saved. Later runs then skip it
                    // through the IsSynchronizationPaused filter.
                    context.Cabinets.Attach(cabinet);
                    cabinet.Settings.IsSynchronizationPaused = true;
                    context.SaveChanges();
                }

                Logger.Log(cabinet.Id, null, LogLevel.Warn,
                           string.Format(Properties.Resource.LostAdministrativeRightsToTheCabinet, cabinet.Id));
            }
            catch (Exception ex)
            {
                // A failed pause is logged at Debug level only, and the caller still queues
                // nothing for this cabinet in this run.
                Logger.Log(cabinet.Id, null, LogLevel.Debug, ex, Properties.Resource.FailedToPauseCabinet);
            }

            return false;
        }

        [NotNull]
        private NdUserMembership GetUserMembershipInfoForCredentials(int credentialsId, [NotNull] IJobCancellationToken cancellationToken)
        {
            // A cache hit skips the cancellation check and the remote call. For example, three
            // cabinets with credentials id 7 cause one GetUserMembership call.
            if (userMembershipCache.TryGetValue(credentialsId, out var membership))
            {
                return membership;
            }

            cancellationToken.ThrowIfCancellationRequested();
            membership = operationalDradaZosFactory.GetOperationalDradaZoForCredentials(credentialsId)
                                                    .GetUserMembership()
                                                    .ToResultOrException<NdUserMembership>();
            // A null result is not cached, so the next cabinet with the same credentials makes the
            // call again.
            if (membership != null)
            {
                userMembershipCache.Add(credentialsId, membership);
            }

            return membership;
        }
    }
}
