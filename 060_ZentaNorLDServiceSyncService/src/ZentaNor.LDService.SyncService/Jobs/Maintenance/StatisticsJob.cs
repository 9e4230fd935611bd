/*
 * Recomputes four per-cabinet statistics and writes each one into a ServiceCache row: document
 * count, documents updated in the last 24 hours, total file size of versions plus attachments, and
 * matching error-log entries in the last 24 hours. Each Update method opens its own storage
 * context, builds a deferred grouped query, checks for cancellation and passes the query to
 * UpdateCacheValue. That method stores the results as a JSON object of cabinet id to number, but
 * skips any row refreshed less than 60 seconds ago. Execute runs the four steps in a fixed order,
 * so an exception in one stops the steps after it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Hangfire;
using ZentaNor.LDService.Common;
using ZentaNor.LDService.Common.Annotations;
using ZentaNor.LDService.Common.Logger;
using ZentaNor.LDService.Persistence.LdServiceStorageContext;
using ZentaNor.LDService.SyncService.Infrastructure.Interfaces;
using ZentaNor.LDService.SyncService.JobFilters;
using ZentaNor.LDService.SyncService.Properties;
using Newtonsoft.Json;
using NLog;

namespace ZentaNor.LDService.SyncService.Jobs.Maintenance
{
  [DisableConcurrentResourceExecution(nameof(StatisticsJob), 0, OnDistributedLockTimeout = DistributedLockTimeoutAction.Delete)]
  [DeleteOnFail]
  internal sealed class StatisticsJob : BaseServiceJob
  {
    /// <summary>
    /// Built once per job instance and passed to GetFilteredLogs, so the error count includes only
    /// log entries at Error or Fatal level that match the listed names.
    /// </summary>
    private readonly LogFilter errorLogsFilter = new LogFilter(new List<string> { LogLevel.Error.Name, LogLevel.Fatal.Name }
      , new List<string> { "Jobs", "SyncService" });

    public StatisticsJob([NotNull] IStorageContextFactory contextFactory, [NotNull] IBackgroundJobClient backgroundJobClient
      , [NotNull] ILoggerProvider loggerProvider) : base(contextFactory, backgroundJobClient, loggerProvider)
    {
    }

    [Queue("forcesync")]
    [DisplayNameResource(nameof(Resource.StatisticsJobDisplayName))]
    public void Execute(IJobCancellationToken cancellationToken)
    {
      Logger.Debug(Resource.JobStartedLogMessage, Resource.StatisticsJobDisplayName);

      if (UpdateDocumentsCount(cancellationToken))
        Logger.Trace($"{Resource.StatisticsJobDisplayName}: updated DocumentsCount.");

      if (UpdateDocumentsSyncedForLast24H(cancellationToken))
        Logger.Trace($"{Resource.StatisticsJobDisplayName}: updated DocumentsSyncedForLast24H.");

      if (UpdateFileStorageSize(cancellationToken))
        Logger.Trace($"{Resource.StatisticsJobDisplayName}: updated FileStorageSize.");

      if (UpdateSyncErrorsForLast24H(cancellationToken))
        Logger.Trace($"{Resource.StatisticsJobDisplayName}: updated SyncErrorsForLast24H.");

      Logger.Debug(Resource.JobFinishedLogMessage, Resource.StatisticsJobDisplayName);
    }

    private bool UpdateDocumentsCount(IJobCancellationToken cancellationToken)
    {
      using (var dbContext = StorageContextFactory.GetStorageContext())
      {
        // The query stays deferred and runs only if UpdateCacheValue decides the cached value is
        // stale.
        var query = dbContext.Documents.GroupBy(d => d.CabinetId).Select(group => new Entry { CabinetId = group.Key, Value = group.Count() });

        cancellationToken.ThrowIfCancellationRequested();

        return UpdateCacheValue(dbContext, "DocumentsCount", query);
      }
    }

    private bool UpdateDocumentsSyncedForLast24H(IJobCancellationToken cancellationToken)
    {
      // The cutoff is taken once before the query is built, and the strict comparison leaves out a
      // document updated exactly at the cutoff.
      var a24HoursAgoDoc = DateTime.UtcNow.AddHours(-24);

      using (var dbContext = StorageContextFactory.GetStorageContext())
      {
        var query = dbContext.Documents.Where(d => d.UpdatedUtc > a24HoursAgoDoc).GroupBy(d => d.CabinetId).Select(group => new Entry
        {
          CabinetId = group.Key,
          Value = group.Count()
        });

        cancellationToken.ThrowIfCancellationRequested();

        return UpdateCacheValue(dbContext, "DocumentsSyncedForLast24H", query);
      }
    }

    private bool UpdateFileStorageSize(IJobCancellationToken cancellationToken)
    {
      using (var dbContext = StorageContextFactory.GetStorageContext())
      {
        var attachmentSizesQuery = dbContext.DocumentAttachments.GroupBy(a => a.Document.CabinetId).Select(g => new Entry { CabinetId = g.Key, Value = g.Sum(a => a.FileSize) });
        var versionSizesQuery = dbContext.DocumentVersions.GroupBy(d => d.Document.CabinetId).Select(group => new Entry { CabinetId = group.Key, Value = group.Sum(v => v.FileSize) });

        // Versions and attachments are summed separately, then merged and summed again per
        // cabinet, so a cabinet with 300 in versions and 200 in attachments ends up with 500.
        var query = versionSizesQuery.Concat(attachmentSizesQuery).GroupBy(e => e.CabinetId).Select(g => new Entry { CabinetId = g.Key, Value = g.Sum(e => e.Value) });

        cancellationToken.ThrowIfCancellationRequested();

        return UpdateCacheValue(dbContext, "FileStorageSize", query);
      }
    }

    private bool UpdateSyncErrorsForLast24H(IJobCancellationToken cancellationToken)
    {
      var a24HoursAgoError = DateTime.UtcNow.AddHours(-24);

      using (var dbContext = StorageContextFactory.GetStorageContext())
      {
        // Log entries without a cabinet are grouped under an empty-string key, because a null key
        // would break the dictionary built later.
        var query = dbContext.GetFilteredLogs(errorLogsFilter)
          .Where(l => l.Logged > a24HoursAgoError)
          .GroupBy(l => l.CabinetId)
          .Select(group => new Entry()
          {
            CabinetId = group.Key ?? string.Empty,
            Value = group.Count()
          });

        cancellationToken.ThrowIfCancellationRequested();

        return UpdateCacheValue(dbContext, "SyncErrorsForLast24H", query);
      }
    }

    private static bool UpdateCacheValue(LdServiceStorageDbContext dbContext, string key, IQueryable<Entry> query)
    {
      // ServiceCache is looked up by its key, such as "FileStorageSize".
      var cacheValue = dbContext.ServiceCache.Find(key);

      // A new row is always filled in. An existing row updated 30 seconds ago counts as fresh,
      // since adding 60 seconds gives a time 30 seconds in the future; the method then returns
      // false without running the query.
      if (cacheValue == null)
      {
        cacheValue = new Persistence.LdServiceStorageContext.Models.ServiceCache { Key = key };

        dbContext.ServiceCache.Add(cacheValue);
      }
      else if (cacheValue.UpdatedUtc.AddSeconds(60) > DateTime.UtcNow)
        return false;

      // This runs the query. CabinetId is unique here because every query has already been grouped
      // by cabinet.
      var dictionary = query.ToDictionary(pair => pair.CabinetId, pair => pair.Value);

      cacheValue.Value = JsonConvert.SerializeObject(dictionary);
      cacheValue.UpdatedUtc = DateTime.UtcNow;

      // This one save stores either the newly added row or the changed existing row.
      dbContext.SaveChanges();

      return true;
    }

    /// <summary>
    /// This is the common result shape for all four queries, so one UpdateCacheValue can serve them
    /// all.
    /// </summary>
    private class Entry
    {
      public string CabinetId;

      public long Value;
    }
  }
}
