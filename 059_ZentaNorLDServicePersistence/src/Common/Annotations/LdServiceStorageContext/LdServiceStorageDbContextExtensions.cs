/*
 * Extension methods that wrap common queries on the storage context: lookups of one entity by a
 * composite key, eager loading of cabinet and repository navigations, composable log filtering,
 * and closing a cabinet's sync session. Each method except the sync-session one checks its
 * arguments with EnsureThat before building a query. Methods that return IQueryable leave the
 * query unexecuted, so callers can add further operators before it is enumerated.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using EnsureThat;
using ZentaNor.LDService.Common;
using ZentaNor.LDService.Common.Annotations;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models;
using NLog;

namespace ZentaNor.LDService.Persistence.LdServiceStorageContext
{
    public static class LdServiceStorageDbContextExtensions
    {
        /// <summary>
        /// Matches on both document id and cabinet id; LINQ SingleOrDefault returns null when
        /// nothing matches and throws if more than one row matches the pair.
        /// </summary>
        public static Document SingleOrDefault([NotNull] this IQueryable<Document> query, [NotNullOrWhiteSpace] string documentId,
            [NotNullOrWhiteSpace] string cabinetId)
        {
            Ensure.Any.IsNotNull(query, nameof(query));
            Ensure.String.IsNotNullOrWhiteSpace(documentId, nameof(documentId));
            Ensure.String.IsNotNullOrWhiteSpace(cabinetId, nameof(cabinetId));

            return query.SingleOrDefault(d => d.DocumentId == documentId && d.CabinetId == cabinetId);
        }

        /// <summary>
        /// path names the navigation to eager-load, for example c =&gt; c.SyncStatus, so it arrives
        /// in the same query as the cabinet; an unknown id yields null.
        /// </summary>
        public static Cabinet GetCabinet<TProperty>([NotNull] this LdServiceStorageDbContext dbContext, [NotNullOrWhiteSpace] string cabinetId,
            [NotNull] Expression<Func<Cabinet, TProperty>> path)
        {
            Ensure.Any.IsNotNull(dbContext, nameof(dbContext));
            Ensure.String.IsNotNullOrWhiteSpace(cabinetId, nameof(cabinetId));
            Ensure.Any.IsNotNull(path, nameof(path));
            return dbContext.Cabinets.Include(path).SingleOrDefault(c => c.Id == cabinetId);
        }

        public static ProfileAttributeDefinition SingleOrDefault([NotNull] this IQueryable<ProfileAttributeDefinition> query,
            [NotNullOrWhiteSpace] string repositoryId, int attributeId)
        {
            Ensure.Any.IsNotNull(query, nameof(query));
            Ensure.String.IsNotNullOrWhiteSpace(repositoryId, nameof(repositoryId));
            // Attribute ids must be positive, so zero or a negative value fails before any query
            // is built.
            Ensure.Comparable.IsGt(attributeId, 0, nameof(attributeId));

            return query.SingleOrDefault(a => a.AttributeId == attributeId && a.RepositoryId == repositoryId);
        }

        public static IQueryable<Log> GetFilteredLogs([NotNull] this LdServiceStorageDbContext dbContext, [NotNull] LogFilter logFilter)
        {
            Ensure.Any.IsNotNull(dbContext, nameof(dbContext));
            Ensure.Any.IsNotNull(logFilter, nameof(logFilter));

            IQueryable<Log> res = dbContext.Logs;

            // A null list skips that filter, while an empty list keeps it and matches no logs;
            // when both lists are set, both conditions must hold.
            if (logFilter.LogLevels != null)
            {
                res = res.Where(l => logFilter.LogLevels.Contains(l.Level));
            }

            if (logFilter.LogSources != null)
            {
                res = res.Where(l => logFilter.LogSources.Contains(l.Logger));
            }

            return res;
        }

        public static IQueryable<Repository> EnabledRepositoriesWithCabinets([NotNull] this LdServiceStorageDbContext dbContext)
        {
            Ensure.Any.IsNotNull(dbContext, nameof(dbContext));

            // Cabinets are eager-loaded so callers can walk each repository's cabinets without
            // further lazy queries.
            return dbContext.Repositories.Where(r => r.IsEnabled).Include(r => r.Cabinets);
        }

        public static void CloseSyncSessionIfNeeded([NotNull] this Cabinet cabinet, [NotNull] LdServiceStorageDbContext dbContext,
            [NotNull] ILogger logger, [NotNull] LogLevel level, [NotNullOrWhiteSpace] string message)
        {
            // When there is no sync status or the job is already marked finished, the method
            // returns early, so repeat calls neither save again nor log twice.
            if (cabinet.SyncStatus == null || cabinet.SyncStatus.SyncJobFinishedUtc != null)
            {
                return;
            }

            cabinet.SyncStatus.SyncJobFinishedUtc = DateTime.UtcNow;

            // Logging runs only after SaveChanges returns; if saving throws, no message is logged.
            dbContext.SaveChanges();

            logger.Log(cabinet.Id, null, level, message);
        }
    }
}
