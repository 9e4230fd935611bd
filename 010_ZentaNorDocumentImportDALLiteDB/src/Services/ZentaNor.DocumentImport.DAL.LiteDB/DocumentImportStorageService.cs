/*
 * Stores document-import data in a LiteDB database: import sessions, the file and folder entries
 * of each session, a per-session JSON data file kept in LiteDB file storage, and queued and failed
 * Splunk log events. Each public method gets a fresh data context from the injected factory, runs
 * one or a few collection operations, and disposes the context before returning. Results are
 * wrapped in already-completed tasks, so all work runs synchronously and no method reads its
 * cancellation token. Entries can be staged through the data file: SaveEntitiesToDataFileAsync
 * writes them, and GetSessionEntitiesFromDataFileAsync or SaveImportSessionEntriesFromFile read
 * them back under the same session id.
 */
using EnsureThat;
using LiteDB;
using ZentaNor.DocumentImport.Contracts.Interfaces;
using ZentaNor.DocumentImport.DAL.LiteDB.Extensions;
using ZentaNor.DocumentImport.DAL.LiteDB.Interfaces;
using ZentaNor.DocumentImport.DAL.Models;
using ZentaNor.DocumentImport.DAL.Models.Enumerations;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using JsonSerializer = Newtonsoft.Json.JsonSerializer;

namespace ZentaNor.DocumentImport.DAL.LiteDB
{
    /// <summary>
    /// Most reads and deletes are scoped to a user id, either inline or by ANDing a caller
    /// predicate with a user and session filter; updates, inserts and the id-only deletes are not
    /// scoped.
    /// </summary>
    public class DocumentImportStorageService : IDocumentImportStorageService
    {
        /// <summary>
        /// Opened per call and disposed at the end of each method, so no context or connection is
        /// held between calls.
        /// </summary>
        private readonly IDocumentImportDataContextFactory dataContextFactory;

        /// <summary>
        /// Ensure throws an ArgumentNullException for a null factory, so every later method can
        /// call GetDataContext without a null check.
        /// </summary>
        public DocumentImportStorageService(IDocumentImportDataContextFactory dataContextFactory) =>
            this.dataContextFactory =
                Ensure.That(dataContextFactory, nameof(dataContextFactory)).IsNotNull().Value;

        /// <summary>
        /// FindOne returns the first match or null, so if more than one session of the user is
        /// marked active, only one of them comes back.
        /// </summary>
        public Task<DocumentImportSessionEntity> GetActiveSessionAsync(string userId, CancellationToken cancellationToken)
        {
            Ensure.That(userId, nameof(userId)).IsNotNullOrEmpty();

            using (var dataContext = dataContextFactory.GetDataContext())
                return Task.FromResult(dataContext.SessionEntriesCollection.FindOne(s => s.UserId == userId && s.IsActive));
        }

        /// <summary>
        /// Matching on both user id and session id means a session id owned by another user yields
        /// null rather than that user's session.
        /// </summary>
        public Task<DocumentImportSessionEntity> GetSessionAsync(string userId, Guid sessionId, CancellationToken cancellationToken)
        {
            Ensure.That(userId, nameof(userId)).IsNotNullOrEmpty();
            Ensure.That(sessionId, nameof(sessionId)).IsNotEmpty();

            using (var dataContext = dataContextFactory.GetDataContext())
                return Task.FromResult(dataContext.SessionEntriesCollection.FindOne(s => s.UserId == userId && s.Id == sessionId));
        }

        /// <summary>
        /// The caller's predicate is ANDed after a user filter, so it can narrow results but can
        /// never reach sessions of another user; skip and limit pass straight to Find, and the
        /// default limit of int.MaxValue means no cap.
        /// </summary>
        public Task<IEnumerable<DocumentImportSessionEntity>> GetSessionsAsync(string userId, Expression<Func<DocumentImportSessionEntity, bool>> predicate, CancellationToken cancellationToken, int skip = 0, int limit = int.MaxValue)
        {
            Ensure.That(userId, nameof(userId)).IsNotNullOrEmpty();
            Ensure.That(predicate, nameof(predicate)).IsNotNull();

            Expression<Func<DocumentImportSessionEntity, bool>> userPredicate = (e => e.UserId == userId);
            var filterPredicate = ExpressionExtensions.AndAlso(userPredicate, predicate);

            using (var dataContext = dataContextFactory.GetDataContext())
                return Task.FromResult(dataContext.SessionEntriesCollection.Find(filterPredicate, skip, limit));
        }

        /// <summary>
        /// Any state other than Done counts as unfinished, so a newly created session and a failed
        /// one are both returned.
        /// </summary>
        public Task<IEnumerable<DocumentImportSessionEntity>> GetUnfinishedSessionsAsync(string userId, CancellationToken cancellationToken)
        {
            Ensure.That(userId, nameof(userId)).IsNotNullOrEmpty();

            using (var dataContext = dataContextFactory.GetDataContext())
                return Task.FromResult(dataContext.SessionEntriesCollection.Find(s => s.UserId == userId && s.State != (SessionState.Done), 0, int.MaxValue));
        }

        /// <summary>
        /// UpdatedUtc is stamped on the caller's object before the write, so it changes even when
        /// Update returns false because no stored session has that id.
        /// </summary>
        public Task<bool> UpdateAsync(DocumentImportSessionEntity entity, CancellationToken cancellationToken)
        {
            Ensure.Any.IsNotNull(entity, nameof(entity));

            using (var dataContext = dataContextFactory.GetDataContext())
            {
                entity.UpdatedUtc = DateTime.UtcNow;
                return Task.FromResult(dataContext.SessionEntriesCollection.Update(entity));
            }
        }

        /// <summary>
        /// Unlike the other setters this one leaves UpdatedUtc untouched; it returns false when the
        /// user has no session with that id.
        /// </summary>
        public Task<bool> SetSessionShouldBeDeletedStateAsync(string userId, Guid sessionId, bool shouldBeDeleted)
        {
            Ensure.That(userId, nameof(userId)).IsNotNullOrEmpty();
            Ensure.That(sessionId, nameof(sessionId)).IsNotEmpty();

            using (var dataContext = dataContextFactory.GetDataContext())
            {
                var sessionEntity = GetSession(dataContext, userId, sessionId);

                // default of a reference type is null, so this is the not-found check.
                if (sessionEntity == default(DocumentImportSessionEntity))
                    return Task.FromResult(false);

                sessionEntity.ShouldBeDeleted = shouldBeDeleted;

                return Task.FromResult(dataContext.SessionEntriesCollection.Update(sessionEntity));
            }
        }

        /// <summary>
        /// Returns the saved entity, or null when the session is not found or the update reports no
        /// match.
        /// </summary>
        public Task<DocumentImportSessionEntity> SetSessionStateAsync(string userId, Guid sessionId, SessionState state, bool? isActive = null)
        {
            Ensure.That(userId, nameof(userId)).IsNotNullOrEmpty();
            Ensure.That(sessionId, nameof(sessionId)).IsNotEmpty();

            using (var dataContext = dataContextFactory.GetDataContext())
            {
                var sessionEntity = GetSession(dataContext, userId, sessionId);

                if (sessionEntity == default(DocumentImportSessionEntity))
                    return Task.FromResult((DocumentImportSessionEntity)null);

                // A null isActive leaves the active flag as it is, so callers can change the state
                // without touching it.
                if (isActive != null) sessionEntity.IsActive = isActive.Value;

                sessionEntity.State = state;
                sessionEntity.UpdatedUtc = DateTime.UtcNow;

                return Task.FromResult(dataContext.SessionEntriesCollection.Update(sessionEntity)
                    ? sessionEntity
                    : (DocumentImportSessionEntity)null);
            }
        }

        /// <summary>
        /// Stamps the queue time with the current UTC time; UpdatedUtc is not changed here.
        /// </summary>
        public Task<bool> SetSessionQueuedDateAsync(string userId, Guid sessionId)
        {
            Ensure.That(userId, nameof(userId)).IsNotNullOrEmpty();
            Ensure.That(sessionId, nameof(sessionId)).IsNotEmpty();

            using (var dataContext = dataContextFactory.GetDataContext())
            {
                var sessionEntity = GetSession(dataContext, userId, sessionId);

                if (sessionEntity == default(DocumentImportSessionEntity))
                    return Task.FromResult(false);

                sessionEntity.QueuedDateUtc = DateTime.UtcNow;
                return Task.FromResult(dataContext.SessionEntriesCollection.Update(sessionEntity));
            }
        }

        /// <summary>
        /// Stores the path as given and refreshes UpdatedUtc; returns false if the session does not
        /// belong to the user.
        /// </summary>
        public Task<bool> SetSessionReportsFolderAsync(string userId, Guid sessionId, string reportsFolderPath)
        {
            Ensure.That(userId, nameof(userId)).IsNotNullOrEmpty();
            Ensure.That(sessionId, nameof(sessionId)).IsNotEmpty();
            Ensure.That(reportsFolderPath, nameof(reportsFolderPath)).IsNotEmpty();

            using (var dataContext = dataContextFactory.GetDataContext())
            {
                var sessionEntity = GetSession(dataContext, userId, sessionId);

                if (sessionEntity == default(DocumentImportSessionEntity))
                    return Task.FromResult(false);

                sessionEntity.ReportsFolderPath = reportsFolderPath;
                sessionEntity.UpdatedUtc = DateTime.UtcNow;

                return Task.FromResult(dataContext.SessionEntriesCollection.Update(sessionEntity));
            }
        }

        /// <summary>
        /// The passed list replaces the whole stored report rather than being merged with earlier
        /// records.
        /// </summary>
        public Task<bool> UpdateSessionReport(string userId, Guid sessionId,
            List<DocumentImportSessionReportRecord> documentImportSessionReport)
        {
            Ensure.That(userId, nameof(userId)).IsNotNullOrEmpty();
            Ensure.That(sessionId, nameof(sessionId)).IsNotEmpty();
            Ensure.That(documentImportSessionReport, nameof(documentImportSessionReport)).IsNotNull();

            using (var dataContext = dataContextFactory.GetDataContext())
            {
                var sessionEntity = GetSession(dataContext, userId, sessionId);

                if (sessionEntity == null)
                    return Task.FromResult(false);

                sessionEntity.DocumentImportSessionReport = documentImportSessionReport;
                sessionEntity.UpdatedUtc = DateTime.UtcNow;

                return Task.FromResult(dataContext.SessionEntriesCollection.Update(sessionEntity));
            }
        }

        /// <summary>
        /// The delete is keyed on the session id alone; the session's entries and its data file are
        /// removed only through DeleteSessionEntitiesAsync and DeleteSessionDataFileAsync.
        /// </summary>
        public Task<bool> DeleteSessionAsync(string userId, Guid sessionId, CancellationToken cancellationToken)
        {
            Ensure.That(userId, nameof(userId)).IsNotNullOrEmpty();
            Ensure.That(sessionId, nameof(sessionId)).IsNotEmpty();

            using (var dataContext = dataContextFactory.GetDataContext())
                return Task.FromResult(dataContext.SessionEntriesCollection.Delete(sessionId));
        }

        /// <summary>
        /// Returns null when the entry does not exist or belongs to another user.
        /// </summary>
        public Task<FileSystemEntryEntity> GetEntityAsync(string userId, Guid entityId, CancellationToken cancellationToken)
        {
            Ensure.That(userId, nameof(userId)).IsNotNullOrEmpty();
            Ensure.That(entityId, nameof(entityId)).IsNotEmpty();

            using (var dataContext = dataContextFactory.GetDataContext())
                return Task.FromResult(dataContext.FileSystemEntriesCollection
                    .FindOne(e => e.UserId == userId && e.Id == entityId));
        }

        /// <summary>
        /// Pages through all entries of one session for one user; skip and limit are passed
        /// straight to Find.
        /// </summary>
        public Task<IEnumerable<FileSystemEntryEntity>> GetSessionEntitiesAsync(string userId, Guid sessionId, CancellationToken cancellationToken, int skip = 0, int limit = Int32.MaxValue)
        {
            Ensure.That(userId, nameof(userId)).IsNotNullOrEmpty();
            Ensure.That(sessionId, nameof(sessionId)).IsNotEmpty();

            using (var dataContext = dataContextFactory.GetDataContext())
                return Task.FromResult(dataContext.FileSystemEntriesCollection
                    .Find(e => e.UserId == userId && e.ImportSessionId == sessionId, skip, limit));
        }

        /// <summary>
        /// Same scope as the overload above, with the caller's predicate added through
        /// BuildFileSystemEntryEntityFilter.
        /// </summary>
        public Task<IEnumerable<FileSystemEntryEntity>> GetSessionEntitiesAsync(string userId, Guid sessionId, Expression<Func<FileSystemEntryEntity, bool>> predicate, CancellationToken cancellationToken, int skip = 0, int limit = Int32.MaxValue)
        {
            Ensure.That(userId, nameof(userId)).IsNotNullOrEmpty();
            Ensure.That(sessionId, nameof(sessionId)).IsNotEmpty();
            Ensure.That(predicate, nameof(predicate)).IsNotNull();

            var filterPredicate = BuildFileSystemEntryEntityFilter(userId, sessionId, predicate);

            using (var dataContext = dataContextFactory.GetDataContext())
                return Task.FromResult(dataContext.FileSystemEntriesCollection.Find(filterPredicate, skip, limit));
        }

        /// <summary>
        /// Reads entries from the session's JSON data file instead of the collection, with no user
        /// filter; the file is looked up by sessionId.ToString(), so it must have been saved under
        /// that exact string.
        /// </summary>
        public Task<IEnumerable<FileSystemEntryEntity>> GetSessionEntitiesFromDataFileAsync(Guid sessionId,
            Expression<Func<FileSystemEntryEntity, bool>> predicate, CancellationToken cancellationToken, int skip = 0, int limit = int.MaxValue)
        {
            Ensure.That(sessionId, nameof(sessionId)).IsNotEmpty();
            Ensure.That(predicate, nameof(predicate)).IsNotNull();

            using (var dataContext = dataContextFactory.GetDataContext())
            using (var file = dataContext.Database.FileStorage.OpenRead(sessionId.ToString()))
            using (var reader = new StreamReader(file))
            using (var jReader = new JsonTextReader(reader))
            {
                var serializer = JsonSerializer.CreateDefault();
                // The whole array is deserialized into memory here, before the streams close.
                var entities = serializer.Deserialize<IEnumerable<FileSystemEntryEntity>>(jReader);
                // The predicate is compiled and run in memory, and paging applies after filtering:
                // with skip 10 and limit 5, the 11th to 15th matching entries are returned.
                return Task.FromResult(entities.Where(predicate.Compile()).Skip(skip).Take(limit));
            }
        }

        /// <summary>
        /// As with the session overload, UpdatedUtc is set on the caller's object before the write,
        /// whether or not a stored entry matches.
        /// </summary>
        public Task<bool> UpdateAsync(FileSystemEntryEntity entity, CancellationToken cancellationToken)
        {
            Ensure.Any.IsNotNull(entity, nameof(entity));

            using (var dataContext = dataContextFactory.GetDataContext())
            {
                entity.UpdatedUtc = DateTime.UtcNow;
                return Task.FromResult(dataContext.FileSystemEntriesCollection.Update(entity));
            }
        }

        /// <summary>
        /// Returns the number of entries removed, which is 0 when the session has none.
        /// </summary>
        public Task<int> DeleteSessionEntitiesAsync(string userId, Guid sessionId, CancellationToken cancellationToken)
        {
            Ensure.That(userId, nameof(userId)).IsNotNullOrEmpty();
            Ensure.That(sessionId, nameof(sessionId)).IsNotEmpty();

            using (var dataContext = dataContextFactory.GetDataContext())
                return Task.FromResult(dataContext.FileSystemEntriesCollection
                    .DeleteMany(e => e.UserId == userId && e.ImportSessionId == sessionId));
        }

        /// <summary>
        /// The caller's predicate can only narrow the user and session scope, so the delete never
        /// reaches another user's entries.
        /// </summary>
        public Task<int> DeleteSessionEntitiesAsync(string userId, Guid sessionId, Expression<Func<FileSystemEntryEntity, bool>> predicate, CancellationToken cancellationToken)
        {
            Ensure.That(userId, nameof(userId)).IsNotNullOrEmpty();
            Ensure.That(sessionId, nameof(sessionId)).IsNotEmpty();
            Ensure.That(predicate, nameof(predicate)).IsNotNull();

            var filterPredicate = BuildFileSystemEntryEntityFilter(userId, sessionId, predicate);

            using (var dataContext = dataContextFactory.GetDataContext())
                return Task.FromResult(dataContext.FileSystemEntriesCollection.DeleteMany(filterPredicate));
        }

        /// <summary>
        /// The file is deleted when no session record exists (an orphaned file) or when the session
        /// belongs to userId; a session owned by another user makes it return false without
        /// deleting.
        /// </summary>
        public Task<bool> DeleteSessionDataFileAsync(string userId, Guid sessionId, CancellationToken cancellationToken)
        {
            Ensure.That(userId, nameof(userId)).IsNotNullOrEmpty();
            Ensure.That(sessionId, nameof(sessionId)).IsNotEmpty();

            using (var dataContext = dataContextFactory.GetDataContext())
            {
                var sessionEntityIfAny = dataContext.SessionEntriesCollection.FindOne(s => s.Id == sessionId);
                if (sessionEntityIfAny == null || sessionEntityIfAny.UserId == userId)
                    return Task.FromResult(dataContext.Database.FileStorage.Delete(sessionId.ToString()));

                return Task.FromResult(false);
            }
        }

        /// <summary>
        /// Deletes by entry id alone, with no user check; the result tells whether a document was
        /// removed.
        /// </summary>
        public Task<bool> DeleteEntityAsync(Guid entityId, CancellationToken cancellationToken)
        {
            Ensure.That(entityId, nameof(entityId)).IsNotEmpty();

            using (var dataContext = dataContextFactory.GetDataContext())
                return Task.FromResult(dataContext.FileSystemEntriesCollection.Delete(entityId));
        }

        /// <summary>
        /// Only files count here: folders are excluded, and so are entries in any state listed in
        /// finalStates; for example, an entry in Completed is skipped, and so is one in
        /// InvalidItem.
        /// </summary>
        public Task<IEnumerable<FileSystemEntryEntity>> GetIncompleteSessionEntitiesAsync(string userId, Guid sessionId)
        {
            Ensure.That(userId, nameof(userId)).IsNotNullOrEmpty();
            Ensure.That(sessionId, nameof(sessionId)).IsNotEmpty();

            using (var dataContext = dataContextFactory.GetDataContext())
                return Task.FromResult(dataContext.FileSystemEntriesCollection.Query()
                    .Where(e => e.UserId == userId && e.ImportSessionId == sessionId
                                                   && e.IsFolder == false && !finalStates.Contains(e.State))
                    .ToEnumerable());
        }

        /// <summary>
        /// Upsert inserts a new session or replaces the stored one with the same id; UpdatedUtc is
        /// not stamped here.
        /// </summary>
        public Task AddOrUpdateSessionAsync(DocumentImportSessionEntity sessionEntity, CancellationToken cancellationToken)
        {
            Ensure.That(sessionEntity, nameof(sessionEntity)).IsNotNull();

            using (var dataContext = dataContextFactory.GetDataContext())
            {
                dataContext.SessionEntriesCollection.Upsert(sessionEntity);
                return Task.CompletedTask;
            }
        }

        /// <summary>
        /// Entries are written in batches of 5000, so 12,000 entries take three batches.
        /// </summary>
        public Task InsertEntitiesAsync(IEnumerable<FileSystemEntryEntity> entities, CancellationToken cancellationToken)
        {
            Ensure.That(entities, nameof(entities)).IsNotNull();

            using (var dataContext = dataContextFactory.GetDataContext())
            {
                dataContext.FileSystemEntriesCollection.InsertBulk(entities, 5000);
                return Task.CompletedTask;
            }
        }

        /// <summary>
        /// The string id is used both as the file id and, with ".txt", as the file name; readers
        /// open the file by Guid.ToString(), so callers should pass a session id in that form.
        /// </summary>
        public Task SaveEntitiesToDataFileAsync(string sessionId, IEnumerable<FileSystemEntryEntity> entities,
            CancellationToken cancellationToken)
        {
            Ensure.That(sessionId, nameof(sessionId)).IsNotNull();
            Ensure.That(entities, nameof(entities)).IsNotNull();

            // The usings dispose in reverse order: the writer first, which flushes the JSON into
            // the file stream before the file and then the context are closed.
            using (var dataContext = dataContextFactory.GetDataContext())
            using (var file = dataContext.Database.FileStorage.OpenWrite(sessionId, sessionId + ".txt"))
            using (var writer = new StreamWriter(file))
            {
                var serializer = JsonSerializer.CreateDefault();
                // Writes the whole sequence as one JSON array, which the two readers deserialize
                // back as a sequence of entries.
                serializer.Serialize(writer, entities);
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Counts only the events queued for this user.
        /// </summary>
        public Task<int> GetQueuedSplunkEventsCountAsync(string userId, CancellationToken cancellationToken)
        {
            using (var dataContext = dataContextFactory.GetDataContext())
            {
                var splunkEventsCount =
                    dataContext.SplunkLogsQueue.Count(entity => entity.UserId.Equals(userId));

                return Task.FromResult(splunkEventsCount);
            }
        }

        /// <summary>
        /// Reads and then deletes this user's queued events, so each event is handed out once;
        /// ToList materializes the events before DeleteMany runs.
        /// </summary>
        public Task<IEnumerable<SplunkLogEntity>> PopQueuedSplunkEventsAsync(string userId,
            CancellationToken cancellationToken)
        {
            using (var dataContext = dataContextFactory.GetDataContext())
            {
                var splunkEvents =
                    dataContext.SplunkLogsQueue.Find(entity => entity.UserId.Equals(userId), 0, int.MaxValue).ToList();
                dataContext.SplunkLogsQueue.DeleteMany(entity => entity.UserId.Equals(userId));

                return Task.FromResult((IEnumerable<SplunkLogEntity>)splunkEvents);
            }
        }

        /// <summary>
        /// Same read-then-delete pattern as PopQueuedSplunkEventsAsync, applied to the
        /// failed-events collection.
        /// </summary>
        public Task<IEnumerable<SplunkLogEntity>> PopFailedSplunkEventsAsync(string userId,
            CancellationToken cancellationToken)
        {
            using (var dataContext = dataContextFactory.GetDataContext())
            {
                var failedSplunkEvents = dataContext.FailedSplunkLogs.Find(entity => entity.UserId.Equals(userId), 0, int.MaxValue).ToList();
                dataContext.FailedSplunkLogs.DeleteMany(entity => entity.UserId.Equals(userId));

                return Task.FromResult((IEnumerable<SplunkLogEntity>)failedSplunkEvents);
            }
        }

        /// <summary>
        /// Adds a single event to the queue that PopQueuedSplunkEventsAsync later drains for the
        /// same user.
        /// </summary>
        public Task SaveQueuedSplunkEventAsync(SplunkLogEntity entity, CancellationToken cancellationToken)
        {
            using (var dataContext = dataContextFactory.GetDataContext())
            {
                dataContext.SplunkLogsQueue.Insert(entity);
                return Task.CompletedTask;
            }
        }

        /// <summary>
        /// Stores a batch of events in the failed collection, inserted in chunks of 5000, for
        /// PopFailedSplunkEventsAsync to return later.
        /// </summary>
        public Task SaveFailedSplunkEventAsync(IEnumerable<SplunkLogEntity> entities,
            CancellationToken cancellationToken)
        {
            using (var dataContext = dataContextFactory.GetDataContext())
            {
                dataContext.FailedSplunkLogs.InsertBulk(entities, 5000);
                return Task.CompletedTask;
            }
        }

        /// <summary>
        /// Loads a session's staged data file into the entries collection; the file stays in
        /// storage until DeleteSessionDataFileAsync removes it.
        /// </summary>
        public Task SaveImportSessionEntriesFromFile(Guid sessionId, CancellationToken cancellationToken)
        {
            using (var dataContext = dataContextFactory.GetDataContext())
            using (var file = dataContext.Database.FileStorage.OpenRead(sessionId.ToString()))
            using (var reader = new StreamReader(file))
            using (var jReader = new JsonTextReader(reader))
            {
                var serializer = JsonSerializer.CreateDefault();
                var entities = serializer.Deserialize<IEnumerable<FileSystemEntryEntity>>(jReader);

                // Inserted in batches of 5000 while the file stream is still open.
                dataContext.FileSystemEntriesCollection.InsertBulk(entities, 5000);
                return Task.CompletedTask;
            }
        }

        /// <summary>
        /// ANDs the user and session condition with the caller's predicate through
        /// ExpressionExtensions, so the result stays an expression tree that the collection's Find
        /// and DeleteMany can take.
        /// </summary>
        private Expression<Func<FileSystemEntryEntity, bool>> BuildFileSystemEntryEntityFilter(
            string userId, Guid sessionId, Expression<Func<FileSystemEntryEntity, bool>> predicate)
        {
            return ExpressionExtensions.AndAlso<FileSystemEntryEntity>((e =>
                    e.UserId == userId && e.ImportSessionId == sessionId)
                , predicate);
        }

        /// <summary>
        /// Takes the caller's context so that the lookup and the Update that follows run on the
        /// same open context.
        /// </summary>
        private DocumentImportSessionEntity GetSession(IDocumentImportDataContext dataContext, string userId, Guid sessionId)
        {
            return dataContext.SessionEntriesCollection.FindOne(s => s.UserId == userId && s.Id == sessionId);
        }

        /// <summary>
        /// The four entry states treated as final; GetIncompleteSessionEntitiesAsync excludes
        /// entries in any of them.
        /// </summary>
        private static readonly List<ImportEntryState> finalStates = new List<ImportEntryState>
        {
            ImportEntryState.Completed,
            ImportEntryState.Failed,
            ImportEntryState.Canceled,
            ImportEntryState.InvalidItem
        };
    }
}
