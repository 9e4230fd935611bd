/*
 * Handles the dashboard's cabinet operations: listing cabinets with their running and failed job
 * counts, and adding, removing and updating cabinets. Each public method opens its own storage
 * context, changes or reads entities, and saves inside that scope. Any logging or background job
 * (cabinet deletion, flexstore version deletion) happens only after the context is disposed.
 * Adding a cabinet first checks the input, credentials, admin rights and repository through a
 * per-credential remote adapter, so a failed check leaves no database record.
 */
using EnsureThat;
using ZentaNor.LDService.Common;
using ZentaNor.LDService.Common.Annotations;
using ZentaNor.LDService.Common.Extensions;
using ZentaNor.LDService.Common.Exceptions;
using ZentaNor.LDService.Common.Helpers;
using ZentaNor.LDService.Common.Logger;
using ZentaNor.LDService.Common.Models;
using ZentaNor.LDService.Dashboard.Models;
using ZentaNor.LDService.Dashboard.Services;
using ZentaNor.LDService.Persistence;
using ZentaNor.LDService.Persistence.LdServiceStorageContext;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models;
using ZentaNor.LDService.SyncService.Infrastructure;
using ZentaNor.LDService.SyncService.Infrastructure.Interfaces;
using ZentaNor.LDService.SyncService.Infrastructure.Rest;
using ZentaNor.LDService.SyncService.Jobs;
using ZentaNor.LDService.SyncService.JobFilters;
using ZentaNor.LDService.SyncService.Properties;
using ZentaNor.Rest.Client;
using ZentaNor.Rest.Client.DTO;
using NLog;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace ZentaNor.LDService.SyncService.Dashboard
{
    public class StorageService : IStorageService
    {
        /// <summary>
        /// Builds the remote adapter for a given credential id; only AddCabinet uses it, for the
        /// admin-rights, cabinet and repository lookups.
        /// </summary>
        private readonly IOperationalDradaZosFactory clientsFactory;
        private readonly IStorageContextFactory storageContextFactory;
        private readonly IIdentityManager identityManager;
        private readonly ILoggerProvider loggerProvider;
        /// <summary>
        /// Counts Hangfire set elements by key; running-job sets are keyed by the raw cabinet id,
        /// failed-job sets by the key from JobParameterHelper.GetFailedJobCabinetSetKey.
        /// </summary>
        private readonly IHangfireSetStorage hangfireSetStorage;

        public StorageService([NotNull]IOperationalDradaZosFactory clientsFactory,
                              [NotNull]IStorageContextFactory storageContextFactory,
                              [NotNull]IIdentityManager identityManager,
                              [NotNull]ILoggerProvider loggerProvider,
                              [NotNull]IHangfireSetStorage hangfireSetStorage)
        {
            // Each dependency is checked before any field is assigned, so a null argument throws
            // and no partly built instance exists.
            Ensure.Any.IsNotNull(clientsFactory, nameof(clientsFactory));
            Ensure.Any.IsNotNull(storageContextFactory, nameof(storageContextFactory));
            Ensure.Any.IsNotNull(identityManager, nameof(identityManager));
            Ensure.Any.IsNotNull(loggerProvider, nameof(loggerProvider));
            Ensure.Any.IsNotNull(hangfireSetStorage, nameof(hangfireSetStorage));

            this.clientsFactory = clientsFactory;
            this.storageContextFactory = storageContextFactory;
            this.identityManager = identityManager;
            this.loggerProvider = loggerProvider;
            this.hangfireSetStorage = hangfireSetStorage;
        }

        #region IStorageService implementation
        public IList<CabinetModel> GetCabinets()
        {
            using (var dbContext = storageContextFactory.GetStorageContext())
            {
                // Repository and SyncStatus are included in the same query so the dashboard models
                // built below inside this using block already have them.
                var cabinets = dbContext.Cabinets
                    .Include(c => c.Repository)
                    .Include(c => c.SyncStatus)
                    .ToList();

                var cabinetIds = cabinets.Select(c => c.Id).ToList();
                // One batched call covers all cabinets instead of one query per cabinet; the
                // result is matched back by key in GetCountForCabinet.
                var runningJobsCountEntries = hangfireSetStorage.CountSetElementsByKeys(cabinetIds);
                // Failed-job counts use a separate derived key per cabinet;
                // GetCabinetDashboardModel rebuilds the same key with the same helper, so both
                // sides must stay in step.
                var failedJobsCountEntries = hangfireSetStorage.CountSetElementsByKeys(cabinetIds.Select(JobParameterHelper.GetFailedJobCabinetSetKey).ToList());

                // Sorting happens on the mapped dashboard models, after the counts are attached.
                return cabinets.Select(c => GetCabinetDashboardModel(c, runningJobsCountEntries, failedJobsCountEntries))
                    .OrderBy(c => c.Name)
                    .ToList();
            }
        }

        /// <summary>
        /// The checks run in order: storage location, credentials, admin rights, then repository
        /// enablement. All of them run before the context opens, so any failure throws before a row
        /// is written. Calling this for a cabinet that already exists updates that cabinet.
        /// </summary>
        public void AddCabinet(int credentialId, [NotNullOrWhiteSpace]string cabinetId, bool useGlobalStorageLocation, string storageLocation, 
            bool useGlobalFilters, [NotNull]FilterModel customFilter)
        {
            Ensure.String.IsNotNullOrWhiteSpace(cabinetId, nameof(cabinetId));
            // For example, a credentialId of 0 or below throws here.
            Ensure.Comparable.IsGt(credentialId, 0, nameof(credentialId));
            Ensure.Any.IsNotNull(customFilter, nameof(customFilter));

            if (!useGlobalStorageLocation)
            {
                // if user supplied new storage location, ensure that it is valid,
                // throw exception otherwise, so no db record for cabinet will be created with non-valid storage location
                storageLocation = GetValidatedStorageLocation(storageLocation);
            }

            // An unknown credential throws a plain Exception with the resource message, before any
            // remote call.
            if (identityManager.GetCredentialsById(credentialId) == null)
            {
                throw new Exception(Resource.CanNotFindCabinetCredentials);
            }

            var dradaZo = clientsFactory.GetOperationalDradaZoForCredentials(credentialId);

            // we should proceed with cabinet addition only for conditions below:
            // 1) user told us cabinet id while adding cabinet, but we need to check at first, that the user has got admin rights for supplied cabinet
            // 2) check repository, supplied by cabinet id, to be LD enabled within current account

            ThrowIfDoNotHaveCabinetAdministratorRights(dradaZo, cabinetId);

            // The cabinet lookup supplies RepositoryId, which the repository lookup on the next
            // line needs.
            var cabinetInfo = dradaZo.GetCabinetInfo(cabinetId).ToResultOrException();
            var repositoryInfo = dradaZo.GetRepositoryInfo(cabinetInfo.RepositoryId).ToResultOrException();
            if (!repositoryInfo.IsValsaLiaEnabledForRepository())
            {
                throw new RepositoryDisabledForSynchronizationException(string.Format(Resource.RepositoryIsNotEnabledForSynchronization,
                    repositoryInfo.Name, repositoryInfo.Id));
            }

            Cabinet ndCabinet;

            // if cabinet already exists - user wants to re-add it, probably with another credentials or storage location
            // in this case, the only thing we should do - update cabinet information, related to ZentaNor (cabinet id, naming, credentials information, etc.)
            using (var dbContext = storageContextFactory.GetStorageContext())
            {
                // The lookup uses the id returned by the server (cabinetInfo.Id), not the
                // cabinetId argument as passed.
                ndCabinet = dbContext.GetCabinet(cabinetInfo.Id, c => c.Repository);

                if (ndCabinet == null)
                {
                    // if no such cabinet yet - fully create cabinet model
                    var repository = dbContext.Repositories.Find(cabinetInfo.RepositoryId);
                    // An existing repository row is reused, so several cabinets in one repository
                    // share it; a new row is added only when none is found.
                    if (repository == null)
                    {
                        repository = new Repository
                        {
                            Id = cabinetInfo.RepositoryId
                        };

                        dbContext.Repositories.Add(repository);
                    }
                    // A new cabinet gets an empty CabinetSettings so the settings assignments
                    // below never hit null.
                    ndCabinet = new Cabinet
                    {
                        Id = cabinetInfo.Id,
                        Repository = repository,
                        RepositoryId = repository.Id,
                        CredentialsId = credentialId,
                        Settings = new CabinetSettings()
                    };
                    dbContext.Cabinets.Add(ndCabinet);
                }

                // update/set general cabinet information
                ndCabinet.UpdateFromRest(cabinetInfo);
                // The credential is overwritten for existing cabinets too, so re-adding a cabinet
                // with other credentials switches it to them.
                ndCabinet.CredentialsId = credentialId;

                // update/set repository information
                ndCabinet.Repository.Name = cabinetInfo.RepositoryName;
                ndCabinet.Repository.IOSAppAccess = repositoryInfo.IOSAppAccess;
                // Re-adding a cabinet turns its repository back on, even if it was off before.
                ndCabinet.Repository.IsEnabled = true;

                // update/set cabinet storage settings
                ndCabinet.Settings.UseGlobalFilter = useGlobalFilters;
                ndCabinet.Settings.CustomFilter = customFilter;
                // With the global location selected, an existing cabinet keeps its previously
                // stored StorageLocation.
                if (!useGlobalStorageLocation)
                {
                    ndCabinet.Settings.StorageLocation = storageLocation;
                }

                // A single SaveChanges commits the repository, cabinet and settings together.
                dbContext.SaveChanges();
            }

            // mark log
            loggerProvider.SyncService.Log(cabinetId, null, LogLevel.Info, string.Format(
                Resource.CabinetIsAddedForSynchronization, ndCabinet.Name, ndCabinet.Repository.Name));
        }

        /// <summary>
        /// Marks the cabinet as deleting, closes any open sync session and saves, then hands the
        /// actual removal to DeleteCabinetJob. Returns the cabinet name read before the context is
        /// disposed.
        /// </summary>
        public string RemoveCabinet([NotNullOrWhiteSpace]string cabinetId, bool deleteContent)
        {
            Ensure.String.IsNotNullOrWhiteSpace(cabinetId, nameof(cabinetId));
            string cabinetName;

            using (var dbContext = storageContextFactory.GetStorageContext())
            {
                var cabinet = dbContext.Cabinets.Find(cabinetId);
                if (cabinet == null)
                {
                    // An unknown id throws ArgumentException, and nothing is flagged or queued.
                    throw new ArgumentException(string.Format(Resource.SettingsExceptionCannotDeleteCabinet, cabinetId), nameof(cabinetId));
                }

                // The name is read here because the entity is no longer available once the context
                // is disposed and the name is returned.
                cabinetName = cabinet.Name;
                cabinet.IsDeleting = true;

                // The context is passed in, so the session-closing changes go into the same
                // SaveChanges as the IsDeleting flag.
                cabinet.CloseSyncSessionIfNeeded(dbContext, loggerProvider.SyncService, LogLevel.Info, Resource.SynchronizationSessionHasBeenClosedDueToTheCabinetDeletion);
                // Saved before the job below is queued. The job gets 500 when deleteContent is
                // true, otherwise the value of EnvironmentHelper.DeleteCabinetWithoutContentBatch.
                dbContext.SaveChanges();
            }

            // put remove cabinet in background job
            DeleteCabinetJob.Execute(cabinetId, deleteContent, deleteContent ? 500
                                                                             : EnvironmentHelper.DeleteCabinetWithoutContentBatch);

            loggerProvider.SyncService.Log(cabinetId, null, LogLevel.Info, string.Format(Resource.CabinetIsBeingRemovedFromSynchronization, deleteContent));
            return cabinetName;
        }

        /// <summary>
        /// Replaces a cabinet's storage and filter settings. If the filter outcome changed, it
        /// starts a flexstore version deletion job after saving.
        /// </summary>
        public void UpdateCabinet([NotNullOrWhiteSpace]string cabinetId, bool useGlobalStorageLocation,
            string storageLocation, bool useGlobalFilters, [NotNull]FilterModel customFilter)
        {
            Ensure.String.IsNotNullOrWhiteSpace(cabinetId, nameof(cabinetId));
            Ensure.Any.IsNotNull(customFilter, nameof(customFilter));

            if (!useGlobalStorageLocation)
            {
                // if user supplied new storage location, ensure that it is valid,
                // throw exception otherwise, so no db record for cabinet will be created with non-valid storage location
                storageLocation = GetValidatedStorageLocation(storageLocation);
            }

            bool wereFilterChanged;
            using (var dbContext = storageContextFactory.GetStorageContext())
            {
                var cabinet = dbContext.Cabinets.Find(cabinetId);
                if (cabinet == null)
                {
                    throw new ArgumentException(
                        string.Format(Resource.SettingUpdateCabinetUnableToFindCabinetExpcetion,
                                      cabinetId));
                }

                // This compares the stored settings with the new ones before they are overwritten;
                // once overwritten they would always match. Example: stored UseGlobalFilter true
                // and new false gives true.
                wereFilterChanged = cabinet.Settings.UseGlobalFilter != useGlobalFilters;
                // When global filters stay off on both sides, the custom filters are compared for
                // flexstore changes. When both sides use global filters, the result stays false.
                if (!wereFilterChanged && !useGlobalFilters)
                {
                    // flexstore filters has been changed, to inform scheduler, that it would like to see
                    // important cabinet changes
                    wereFilterChanged = customFilter.IsFlexStoreFilteringChanged(cabinet.Settings.CustomFilter);
                }

                // update cabinet storage settings
                // setting to cabinet global values if required, but save filters as well
                cabinet.Settings.StorageLocation = storageLocation;
                cabinet.Settings.UseGlobalFilter = useGlobalFilters;
                if (!useGlobalFilters)
                {
                    // The new filter is merged into the stored filter object rather than replacing
                    // it. With global filters chosen, the stored custom filter is left untouched.
                    cabinet.Settings.CustomFilter.UpdateFromCandidateFilter(customFilter);
                }

                dbContext.SaveChanges();
            }

            // Runs only after the save and context disposal, so the job sees the new settings.
            if (wereFilterChanged)
            {
                // execute flexstore versions deletion job, because the cabinet's filters were changed
                DeleteFlexstoreVersionsContentJob.Execute(cabinetId, 100, loggerProvider.SyncService);
            }
        }

        /// <summary>
        /// Joins one cabinet with its two counts from the batched lookups in GetCabinets.
        /// </summary>
        private static CabinetModel GetCabinetDashboardModel(Cabinet cabinet, List<HangfireSetElementsCounter> runningJobsCounters,
            List<HangfireSetElementsCounter> failedJobsCounters)
        {
            var runningJobsCount = GetCountForCabinet(cabinet.Id, runningJobsCounters);
            // Same key derivation as used for the batched failed-job query.
            var errorJobsCount = GetCountForCabinet(JobParameterHelper.GetFailedJobCabinetSetKey(cabinet.Id), failedJobsCounters);
            return cabinet.ToDashboardModel(runningJobsCount, errorJobsCount);
        }

        private static int GetCountForCabinet(string setKey, IList<HangfireSetElementsCounter> counters)
        {
            // A key absent from the counters yields 0 through FirstOrDefault. For example, a
            // cabinet with no running jobs shows 0; with duplicate keys, the first entry wins.
            return counters.Where(e => e.SetKey == setKey).Select(e => e.ElementsCount).FirstOrDefault();
        }

        #region Input data validation methods

        /// <summary>
        /// Null, whitespace or a path that PathHelper cannot turn into a rooted full path throws
        /// ArgumentException. Otherwise the normalized path PathHelper produces is returned and
        /// stored.
        /// </summary>
        private string GetValidatedStorageLocation(string storageLocation)
        {
            if (string.IsNullOrWhiteSpace(storageLocation) ||
                !PathHelper.TryGetRootedFullPath(storageLocation, out var validatedStorageLocation))
            {
                throw new ArgumentException(nameof(storageLocation));
            }

            return validatedStorageLocation;
        }

        private void ThrowIfDoNotHaveCabinetAdministratorRights(IOperationalDradaZoAdapter dradaZo, string cabinetId)
        {
            // EnvironmentHelper can turn this whole check off, in which case any cabinet id
            // passes.
            if (!EnvironmentHelper.EnableCheckCabinetAdminRights)
            {
                // do nothing, skip this check
                return;
            }

            // get the user membership
            NdUserMembership membershipResult = null;
            // A failing membership call is only traced, not rethrown. It leaves the result null,
            // which skips the check below.
            try
            {
                membershipResult = dradaZo.GetUserMembership().ToResultOrException();
            }
            catch (Exception e)
            {
                loggerProvider.SyncService.Trace(e, Resource.CannotGetRestCallToCheckCabinetAdminRights);
            }

            // Only a membership result that came back and lacks admin rights blocks the add; a
            // missing result lets it proceed.
            if (membershipResult == null)
            {
                loggerProvider.SyncService.Trace("Server returns null for /v2/User/membership call.");
                // skip admin rights check to preserve existing behavior
                return;
            }

            // Throwing here stops AddCabinet before the cabinet lookup and any database change.
            if (!membershipResult.HasAdminRightsForCabinet(cabinetId))
            {
                throw new InsufficientRightsException(string.Format(Resource.InsufficientCabinetRights, cabinetId));
            }
        }
        #endregion

        #endregion
    }
}
