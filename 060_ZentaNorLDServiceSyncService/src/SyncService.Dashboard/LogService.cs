/*
 * Reads sync-service log rows from the storage database for the dashboard, for paged lists, for
 * filtered counts and for a top-ten digest of the last day. The level and source filter read from
 * settings in the constructor is combined with the caller's levels, an optional cabinet id and
 * optional free text into one query, which is paged or counted. Every public call opens its own
 * storage context from the factory and disposes it before returning, so no database state is kept
 * between calls. Error totals for the last 24 hours come from ServiceStatisticsCache rather than
 * from the log table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZentaNor.LDService.SyncService.Infrastructure.Interfaces;
using EnsureThat;
using NLog;
using ZentaNor.LDService.Dashboard.Models;
using ZentaNor.LDService.Common;
using ZentaNor.LDService.Dashboard.Services;
using System.Linq.Expressions;
using ZentaNor.LDService.Common.Annotations;
using System.Data.Entity.SqlServer;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models;
using ZentaNor.LDService.SyncService.Infrastructure;
using ZentaNor.LDService.Persistence.LdServiceStorageContext;

namespace ZentaNor.LDService.SyncService.Dashboard
{
    public class LogService : ILogService
    {
        /// <summary>
        /// Negative because it is passed to AddHours, which moves the cutoff back one day from now.
        /// </summary>
        public const int ForLast24Hours = -24;
        /// <summary>
        /// Read once in the constructor, so later changes to the configured filter are not seen by
        /// an existing instance.
        /// </summary>
        private readonly LogFilter dashboardFilterSource;
        private readonly IStorageContextFactory storageContextFactory;

        public LogService([NotNull] IStorageContextFactory storageContextFactory, [NotNull] ISettingsService settingsService)
        {
            EnsureArg.IsNotNull(storageContextFactory);
            EnsureArg.IsNotNull(settingsService);

            dashboardFilterSource = settingsService.GetDashboardFilterSources();
            // Blank entries are dropped from the configured levels. When none are configured (a
            // "*" setting yields null), every NLog level name is allowed.
            DashboardLogLevels = dashboardFilterSource.LogLevels?.Where(l => !string.IsNullOrEmpty(l)).ToList() 
                                ?? LogLevel.AllLoggingLevels.Select(l => l.Name).ToList();
            this.storageContextFactory = storageContextFactory;
        }

        public IList<LogModel> GetLogs(int from, int count, string textFilter, List<string> logLevels)
        {
            return GetLogsWithFilterApplied(from, count, null, textFilter, logLevels);
        }

        public IList<LogModel> GetCabinetLogs(string cabinetId, int from, int count, string textFilter, List<string> logLevels)
        {
            return GetLogsWithFilterApplied(from, count, cabinetId, textFilter, logLevels);
        }

        /// <summary>
        /// Returns at most 10 rows logged in the last 24 hours, most severe first and newest first
        /// within a level. Only the configured filter applies here, not a caller's level list.
        /// </summary>
        public IList<LogModel> GetLogsForStatisticsEmail()
        {
            using (var dbContext = storageContextFactory.GetStorageContext())
            {
                var a24HoursAgoError = DateTime.UtcNow.AddHours(ForLast24Hours);
                
                return dbContext
                    .GetFilteredLogs(dashboardFilterSource)
                    .Where(l => l.Logged > a24HoursAgoError)
                    .OrderByDescending(logLevelsOrder)
                    .ThenByDescending(l => l.Logged)
                    .Take(10)
                    .Select(l => new LogModel
                    {
                        Id = l.Id,
                        Level = l.Level,
                        Logged = l.Logged,
                        Message = l.Message,
                        CabinetId = l.CabinetId,
                        DocumentId = l.DocumentId
                    }).ToList();
            }
        }

        public long Count(string textFilter, List<string> logLevels)
        {
            return CountLogsWithFilterApplied(null, textFilter, logLevels);
        }

        public long CabinetCount(string cabinetId, string textFilter, List<string> logLevels)
        {
            return CountLogsWithFilterApplied(cabinetId, textFilter, logLevels);
        }

        public long GetSyncErrorCountForLast24H()
        {
            using (var dbContext = storageContextFactory.GetStorageContext())
            {
                // The cached value holds one count per key, and summing all of them gives the
                // service-wide total.
                return ServiceStatisticsCache.GetCachedValue("SyncErrorsForLast24H", dbContext)
                    .Sum(pair => pair.Value);
            }
        }

        public long GetCabinetSyncErrorCountForLast24H(string cabinetId)
        {
            using (var dbContext = storageContextFactory.GetStorageContext())
            {
                return ServiceStatisticsCache.GetCachedValue("SyncErrorsForLast24H", cabinetId, dbContext);
            }
        }

        public List<string> DashboardLogLevels { get; }

        private List<LogModel> GetLogsWithFilterApplied(int from, int count, string cabinetId, string textFilter, List<string> levels)
        {
            using (var dbContext = storageContextFactory.GetStorageContext())
            {
                // The flag is true when no cabinet id is given, which lets free text also match
                // the CabinetId column.
                var logs = ApplyLogsFilter(dbContext, textFilter, levels, string.IsNullOrEmpty(cabinetId));
                if (!string.IsNullOrEmpty(cabinetId))
                {
                    logs = logs.Where(l => l.CabinetId == cabinetId);
                }

                // Ordering by Id descending puts the newest rows first. For example, from = 20 and
                // count = 10 returns the 21st to 30th newest matching rows.
                return logs
                .OrderByDescending(l => l.Id)
                .Skip(from)
                .Take(count)
                .Select(l => new LogModel
                    {
                        Id = l.Id,
                        Level = l.Level,
                        Logged = l.Logged,
                        Message = l.Message,
                        CabinetId = l.CabinetId,
                        DocumentId = l.DocumentId
                    }).ToList();
            }
        }

        private long CountLogsWithFilterApplied(string cabinetId, string textFilter, List<string> levels)
        {
            using (var dbContext = storageContextFactory.GetStorageContext())
            {
                var logs = ApplyLogsFilter(dbContext, textFilter, levels, string.IsNullOrEmpty(cabinetId));
                if (!string.IsNullOrEmpty(cabinetId))
                {
                    logs = logs.Where(l => l.CabinetId == cabinetId);
                }

                // LongCount runs as a COUNT query in the database, so no rows are loaded into
                // memory.
                return logs.LongCount();
            }
        }

        private IQueryable<Log> ApplyLogsFilter(LdServiceStorageDbContext dbContext, string textFilter, List<string> levels, bool filterByCabinet)
        {
            // Caller levels are narrowed to those the dashboard allows. A null list falls back to
            // the configured levels.
            var logLevels = levels?.Intersect(DashboardLogLevels).ToList() ?? dashboardFilterSource.LogLevels;

            var filter = new LogFilter(logLevels, dashboardFilterSource.LogSources);
            var logs = dbContext.GetFilteredLogs(filter);

            var trimmedText = textFilter?.Trim();

            // Blank or whitespace-only text adds no condition, so only the level and source filter
            // applies.
            if (string.IsNullOrEmpty(trimmedText))
            {
                return logs;
            }

            string messageRegexFilter = GetLogMessagePattern(trimmedText);

            if (filterByCabinet)
            {
                // A row matches when the text equals its cabinet id or document id, or when its
                // message matches the PATINDEX pattern, which SqlFunctions turns into SQL.
                return logs.Where(l => l.CabinetId == trimmedText || l.DocumentId == trimmedText || SqlFunctions.PatIndex(messageRegexFilter, l.Message) > 0);
            }

            return logs.Where(l => l.DocumentId == trimmedText || SqlFunctions.PatIndex(messageRegexFilter, l.Message) > 0);
        }

        /// <summary>
        /// Turns the words into a pattern that requires them in the given order, with anything in
        /// between. For example, "disk, full" becomes "%disk%full%".
        /// </summary>
        private static string GetLogMessagePattern(string text)
        {
            var words = BreakOnWords(text);
            var sqlLikePatternWithWildcards = string.Join("%", words);
            return  $"%{sqlLikePatternWithWildcards}%";
        }

        private static List<string> BreakOnWords(string text)
        {
            // Only punctuation that occurs in the text is trimmed, and only from the ends of each
            // word, so "a.b" keeps its inner dot.
            var punctuation = text.Where(char.IsPunctuation).Distinct().ToArray();
            // Split with no arguments breaks on whitespace. Words that become empty after trimming
            // are dropped, so "--" alone yields no words.
            return text.Split().Select(x => x.Trim(punctuation)).Where(word => !string.IsNullOrEmpty(word)).ToList();
        }

        /// <summary>
        /// Kept as an expression tree so Entity Framework can turn it into a SQL CASE in ORDER BY.
        /// A compiled delegate could not be translated that way.
        /// </summary>
        private static readonly Expression<Func<Log, int>> logLevelsOrder = log =>
                             log.Level == nameof(LogLevel.Fatal) ? LogLevel.Fatal.Ordinal
                             : log.Level == nameof(LogLevel.Error) ? LogLevel.Error.Ordinal
                             : log.Level == nameof(LogLevel.Warn) ? LogLevel.Warn.Ordinal
                             : log.Level == nameof(LogLevel.Info) ? LogLevel.Info.Ordinal
                             : log.Level == nameof(LogLevel.Debug) ? LogLevel.Debug.Ordinal
                             : LogLevel.Trace.Ordinal;
    }
}
