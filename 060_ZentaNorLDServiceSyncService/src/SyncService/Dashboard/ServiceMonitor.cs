/*
 * Answers dashboard queries about synchronization state and carries out pause, resume and force
 * commands. Service status comes from Hangfire: Running when a processing job is outside the
 * maintenance namespace, Idle when the recurring "SynchronizeChangesTask" is registered, otherwise
 * Protected. Counts come from ServiceStatisticsCache through a storage context opened and disposed
 * per call, and both statistics methods first ask jobServerService to enqueue the statistics job.
 * Global pause stores the flag and removes three recurring jobs, global resume clears it and
 * enqueues sync jobs, and the per-cabinet variants only flip the cabinet's own setting.
 */
using Hangfire;
using Hangfire.Storage;
using ZentaNor.LDService.Common;
using ZentaNor.LDService.Common.Annotations;
using ZentaNor.LDService.Common.Enums;
using ZentaNor.LDService.Common.Logger;
using ZentaNor.LDService.Dashboard.Models;
using ZentaNor.LDService.Dashboard.Services;
using ZentaNor.LDService.Persistence;
using ZentaNor.LDService.Persistence.LdServiceStorageContext;
using ZentaNor.LDService.SyncService.Infrastructure;
using ZentaNor.LDService.SyncService.Infrastructure.Interception;
using ZentaNor.LDService.SyncService.Infrastructure.Interfaces;
using ZentaNor.LDService.SyncService.Jobs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using static EnsureThat.Ensure;
using RsResource = ZentaNor.LDService.SyncService.Properties.Resource;

namespace ZentaNor.LDService.SyncService.Dashboard
{
  public class ServiceMonitor : IServiceMonitor
  {
    private readonly IStorageContextFactory storageContextFactory;
    private readonly IServiceSettingsManager serviceSettingsManager;
    private readonly IJobServerService jobServerService;
    private readonly ILoggerProvider loggerProvider;

    /// <summary>
    /// Computed once per process by reflection: concrete subclasses of BaseServiceJob whose
    /// namespace starts with the maintenance prefix, sub-namespaces included; a type with no
    /// namespace is excluded.
    /// </summary>
    private static readonly List<Type> maintenanceJobsTypes = Assembly.GetExecutingAssembly().GetTypes().Where(t =>
      t.IsSubclassOf(typeof(BaseServiceJob)) && t.IsAbstract == false &&
      (t.Namespace?.StartsWith("ZentaNor.LDService.SyncService.Jobs.Maintenance") ?? false)).ToList();

    public ServiceMonitor([NotNull] IStorageContextFactory storageContextFactory, [NotNull] IServiceSettingsManager serviceSettingsManager, [NotNull] IJobServerService jobServerService, [NotNull] ILoggerProvider loggerProvider)
    {
      // Any.IsNotNull throws on null and otherwise returns the argument, so checking and
      // assignment happen in one step.
      this.storageContextFactory = Any.IsNotNull(storageContextFactory, nameof(storageContextFactory));
      this.serviceSettingsManager = Any.IsNotNull(serviceSettingsManager, nameof(serviceSettingsManager));
      this.jobServerService = Any.IsNotNull(jobServerService, nameof(jobServerService));
      this.loggerProvider = Any.IsNotNull(loggerProvider, nameof(loggerProvider));
    }

    public ServiceStatisticModel GetServiceStatistic()
    {
      jobServerService.EnqueueServiceStatisticsJob();
      // The REST host and time come from static members of RestLastSyncInterceptor, shared by the
      // whole process rather than by cabinet.
      var statisticModel = new ServiceStatisticModel
      {
        RestLatestSuccessCallDateTimeUtc = RestLastSyncInterceptor.DatetimeUtc, RestLatestSuccessCallHost = RestLastSyncInterceptor.Host
      };

      var runningJobsStat = GetRunningSyncJobsStat();

      statisticModel.IsPaused = serviceSettingsManager.GetIsSynchronizationPaused();
      // Precedence matters: a non-maintenance job in progress reports Running even while paused,
      // and with only maintenance jobs running the status falls through to the recurring-job
      // check, giving Idle if "SynchronizeChangesTask" exists and Protected if it does not.
      if (runningJobsStat.AreNonMaintenanceJobsBeingExecuted)
        statisticModel.ServiceStatus = SynchronizationStatus.Running;
      else if (IsRecurringJobExists("SynchronizeChangesTask"))
        statisticModel.ServiceStatus =  SynchronizationStatus.Idle;
      else
        statisticModel.ServiceStatus = SynchronizationStatus.Protected;


      using (var db = storageContextFactory.GetStorageContext())
      {
        // The per-cabinet cache entries are summed into one service total, e.g. values 3 and 4
        // give 7, and the sum is cast to long for this field.
        statisticModel.DocumentsSyncedForLast24H = (long) ServiceStatisticsCache.GetCachedValue("DocumentsSyncedForLast24H", db).Sum(pair => pair.Value);
        statisticModel.DocumentsCountByCabinet = ServiceStatisticsCache.GetCachedValue("DocumentsCount", db);
        statisticModel.StorageFileSize = ServiceStatisticsCache.GetCachedValue("FileStorageSize", db).Sum(pair => pair.Value);
      }
      statisticModel.RunningJobsCount = runningJobsStat.RunningJobsCount;
      return statisticModel;
    }

    public CabinetStatisticModel GetCabinetStatistic(string cabinetId)
    {
      jobServerService.EnqueueServiceStatisticsJob();
      var model = new CabinetStatisticModel { IsServicePaused = serviceSettingsManager.GetIsSynchronizationPaused() };
      using (var db = storageContextFactory.GetStorageContext())
      {
        var cabinet = db.GetCabinet(cabinetId, c => c.SyncStatus);
        model.RestLatestSuccessCallHost = cabinet.Credentials.HostSettings.HostName;
        // Prefers the finish time, falls back to the start time, and gives DateTime.MinValue when
        // there is no sync status or neither time is set.
        model.RestLatestSuccessCallDateTimeUtc = cabinet.SyncStatus?.SyncJobFinishedUtc ?? cabinet.SyncStatus?.SyncJobStartedUtc ?? DateTime.MinValue;
        model.DocumentsSyncedForLast24H = (long)ServiceStatisticsCache.GetCachedValue("DocumentsSyncedForLast24H", cabinetId, db);
        model.DocumentsCount = ServiceStatisticsCache.GetCachedValue("DocumentsCount", cabinetId, db);
        model.StorageFileSize = ServiceStatisticsCache.GetCachedValue("FileStorageSize", cabinetId, db);
        model.IsCabinetCredentialsInvalidOrExpired = cabinet.Credentials.IsInvalidRefreshToken;
      }

      return model;
    }

    public IList<CabinetSyncStatusModel> GetCabinetSyncStatuses(string cabinetId, int from, int count)
    {
      using (var db = storageContextFactory.GetStorageContext())
      {
        // Pages newest first by Id: from is the number of rows skipped and count the maximum
        // returned, so from=20, count=10 yields the 21st to 30th newest. AsNoTracking suits this
        // read-only query.
        return db.CabinetSyncStatuses.AsNoTracking()
          .Where(s => s.CabinetId == cabinetId)
          .OrderByDescending(l => l.Id)
          .Skip(from)
          .Take(count)
          .Select(ModelsExtensions.ToDashboardModel)
          .ToList();
      }
    }


    public long CabinetSyncStatusesCount(string cabinetId)
    {
      using (var db = storageContextFactory.GetStorageContext())
      {
        // Uses the same cabinet filter as GetCabinetSyncStatuses, so it gives the total a pager
        // needs.
        return db.CabinetSyncStatuses.LongCount(c => c.CabinetId == cabinetId);
      }
    }

    public void ForceSynchronization()
    {
      loggerProvider.SyncService.Info(RsResource.SynchronizationIsTriggeredManually);

      // The pause flag is not checked here; a manual force logs and enqueues the cabinets
      // regardless.
      jobServerService.EnqueueCabinetsForSync();
    }

    public void ResumeSynchronization()
    {
      serviceSettingsManager.SetIsSynchronizationPaused(false);
      loggerProvider.SyncService.Info(RsResource.SynchronizationIsResumed);
      jobServerService.EnqueueCabinetsForSync();
      jobServerService.EnqueueSynchronizeLookupTablesJob();
      jobServerService.EnqueueSynchronizeUsersAndGroupsJob();
    }

    public void ResumeSynchronization(string cabinetId)
    {
      SetCabinetSynchronizationPausedState(cabinetId, false);
    }

    public void ForceSynchronization(string cabinetId)
    {
      loggerProvider.SyncService.Log(cabinetId, NLog.LogLevel.Info, RsResource.SynchronizationIsTriggeredManually);
      // Hangfire serializes these expressions; JobCancellationToken.Null is a placeholder that
      // Hangfire replaces with a real token when the job runs. The two jobs are queued separately,
      // so queue order alone does not guarantee the profile-attribute job finishes before the
      // cabinet sync starts.
      BackgroundJob.Enqueue<SynchronizeCabinetProfileAttributesJob>(job => job.Execute(cabinetId, JobCancellationToken.Null));
      BackgroundJob.Enqueue<SynchronizeCabinetJob>(job => job.ExecuteForce(cabinetId, JobCancellationToken.Null));
    }

    public void PauseSynchronizeChanges()
    {
      serviceSettingsManager.SetIsSynchronizationPaused(true);

      loggerProvider.SyncService.Info(RsResource.SynchronizationIsPaused);
      // RemoveIfExists does nothing for an absent job, so pausing twice is harmless. With
      // "SynchronizeChangesTask" gone, GetServiceStatistic reports Protected unless a
      // non-maintenance job is still processing.
      RecurringJob.RemoveIfExists("SynchronizeChangesTask");
      RecurringJob.RemoveIfExists("SynchronizeLookupTablesJobTask");
      RecurringJob.RemoveIfExists("SynchronizeUsersAndGroupsTask");

    }

    public void PauseSynchronizeChanges(string cabinetId)
    {
      SetCabinetSynchronizationPausedState(cabinetId, true);
    }


    /// <summary>
    /// Looks up the hash Hangfire keeps under "recurring-job:" plus the id; the storage returns
    /// null when that hash is absent.
    /// </summary>
    private static bool IsRecurringJobExists(string recurringJobId)
    {
      using (var connection = JobStorage.Current.GetConnection())
        return connection.GetAllEntriesFromHash("recurring-job:" + recurringJobId) != null;
    }

    private static RunningSyncJobsStat GetRunningSyncJobsStat()
    {
      var runningJobsStat = new RunningSyncJobsStat();
      var monitoringApi = JobStorage.Current.GetMonitoringApi();
      // The count is recorded even when zero, and a zero count skips fetching the job list.
      var processingJobsCount = runningJobsStat.RunningJobsCount = monitoringApi.ProcessingCount();
      if (processingJobsCount == 0)
      {
        runningJobsStat.AreNonMaintenanceJobsBeingExecuted = false;
        return runningJobsStat;
      }

      // Only the first 1000 processing jobs are inspected; any one whose type is not in
      // maintenanceJobsTypes is enough to make the flag true.
      var processingJobsDictionary = monitoringApi.ProcessingJobs(0, 1000);
      var jobsTypes = processingJobsDictionary.Select(job => job.Value.Job.Type);
       runningJobsStat.AreNonMaintenanceJobsBeingExecuted = jobsTypes.Any(type => maintenanceJobsTypes.Contains(type) == false);
      
      return runningJobsStat;
    }

    private class RunningSyncJobsStat
    {
      public long RunningJobsCount { get; set; }
      public bool AreNonMaintenanceJobsBeingExecuted { get; set; }
    }

    /// <summary>
    /// Shared by the per-cabinet pause and resume. An unknown id logs a warning and returns without
    /// saving or logging the state change; on success the flag is saved before the info entry is
    /// logged.
    /// </summary>
    private void SetCabinetSynchronizationPausedState(string cabinetId, bool isPaused)
    {
      using (var db = storageContextFactory.GetStorageContext())
      {
        var cabinet = db.Cabinets.Find(cabinetId);
        if (cabinet == null)
        {
          loggerProvider.SyncService.Log(cabinetId, NLog.LogLevel.Warn, string.Format(RsResource.JobCabinetNotFoundMessage, cabinetId));
          return;
        }

        cabinet.Settings.IsSynchronizationPaused = isPaused;

        db.SaveChanges();
      }

      loggerProvider.SyncService.Log(cabinetId, NLog.LogLevel.Info, isPaused ? RsResource.SynchronizationIsPaused : RsResource.SynchronizationIsResumed);
    }
  }
}
