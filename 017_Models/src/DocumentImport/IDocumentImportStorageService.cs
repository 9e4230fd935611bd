/*
 * Persistence for import sessions, their file-system entries and queued log events. Nearly every
 * read and write is scoped by userId plus sessionId. Filtered reads take LINQ expression trees,
 * which a query provider can translate instead of running them as delegates. Paged reads default
 * to skip 0 and an int.MaxValue limit, which requests everything. Entries can also be held in a
 * per-session data file: SaveEntitiesToDataFileAsync writes to it,
 * GetSessionEntitiesFromDataFileAsync reads from it by sessionId alone, and
 * SaveImportSessionEntriesFromFile takes only the session id.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using ZentaNor.DocumentImport.DAL.Models;
using ZentaNor.DocumentImport.DAL.Models.Enumerations;

namespace ZentaNor.DocumentImport.Contracts.Interfaces
{
    public interface IDocumentImportStorageService
    {
        Task<DocumentImportSessionEntity> GetActiveSessionAsync(string userId, CancellationToken cancellationToken);

        Task<DocumentImportSessionEntity> GetSessionAsync(string userId, Guid sessionId, CancellationToken cancellationToken);

        /// <summary>
        /// With the defaults skip = 0 and limit = int.MaxValue, all matching sessions are
        /// requested. For example, skip 20 with limit 10 asks for the third page of ten.
        /// </summary>
        Task<IEnumerable<DocumentImportSessionEntity>> GetSessionsAsync(string userId, Expression<Func<DocumentImportSessionEntity, bool>> predicate, CancellationToken cancellationToken, int skip = 0, int limit = int.MaxValue);

        Task<IEnumerable<DocumentImportSessionEntity>> GetUnfinishedSessionsAsync(string userId, CancellationToken cancellationToken);
        
        Task<bool> UpdateAsync(DocumentImportSessionEntity entity, CancellationToken cancellationToken);

        /// <summary>
        /// Unlike most methods here, the session setters from this one through UpdateSessionReport
        /// take no CancellationToken.
        /// </summary>
        Task<bool> SetSessionShouldBeDeletedStateAsync(string userId, Guid sessionId, bool shouldBeDeleted);
        
        /// <summary>
        /// isActive is optional and nullable, so a caller can change the state without passing an
        /// active value.
        /// </summary>
        Task<DocumentImportSessionEntity> SetSessionStateAsync(string userId, Guid sessionId, SessionState state, bool? isActive = null);
        
        Task<bool> SetSessionQueuedDateAsync(string userId, Guid sessionId);
        
        Task<bool> SetSessionReportsFolderAsync(string userId, Guid sessionId, string reportsFolderPath);
        
        Task<bool> UpdateSessionReport(string userId, Guid sessionId, List<DocumentImportSessionReportRecord> documentImportSessionReport);

        Task<bool> DeleteSessionAsync(string userId, Guid sessionId, CancellationToken cancellationToken);

        Task<FileSystemEntryEntity> GetEntityAsync(string userId, Guid entityId, CancellationToken cancellationToken);

        Task<IEnumerable<FileSystemEntryEntity>> GetSessionEntitiesAsync(string userId, Guid sessionId, CancellationToken cancellationToken, int skip = 0, int take = int.MaxValue);
        
        /// <summary>
        /// This overload narrows the entries with a predicate; the other overload pages over all of
        /// the session's entries.
        /// </summary>
        Task<IEnumerable<FileSystemEntryEntity>> GetSessionEntitiesAsync(string userId, Guid sessionId, Expression<Func<FileSystemEntryEntity, bool>> predicate, CancellationToken cancellationToken, int skip = 0, int take = int.MaxValue);

        /// <summary>
        /// Reads by sessionId only, with no userId, unlike GetSessionEntitiesAsync. Its page-size
        /// parameter is named limit where those methods use take.
        /// </summary>
        Task<IEnumerable<FileSystemEntryEntity>> GetSessionEntitiesFromDataFileAsync(Guid sessionId, Expression<Func<FileSystemEntryEntity, bool>> predicate,
            CancellationToken cancellationToken, int skip = 0, int limit = int.MaxValue);

        Task<bool> UpdateAsync(FileSystemEntryEntity entity, CancellationToken cancellationToken);

        Task<int> DeleteSessionEntitiesAsync(string userId, Guid sessionId, CancellationToken cancellationToken);
        
        /// <summary>
        /// Narrows the deletion to entries that match the predicate; both overloads return an int.
        /// </summary>
        Task<int> DeleteSessionEntitiesAsync(string userId, Guid sessionId, Expression<Func<FileSystemEntryEntity, bool>> predicate, CancellationToken cancellationToken);

        Task<bool> DeleteSessionDataFileAsync(string userId, Guid sessionId, CancellationToken cancellationToken);

        Task<bool> DeleteEntityAsync(Guid entityId, CancellationToken cancellationToken);

        Task<IEnumerable<FileSystemEntryEntity>> GetIncompleteSessionEntitiesAsync(string userId, Guid sessionId);

        Task AddOrUpdateSessionAsync(DocumentImportSessionEntity sessionEntity, CancellationToken cancellationToken);
        
        Task InsertEntitiesAsync(IEnumerable<FileSystemEntryEntity> entities, CancellationToken cancellationToken);

        /// <summary>
        /// sessionId is a string here, while the matching read takes a Guid, so a caller holding a
        /// Guid must convert it, for example with Guid.ToString().
        /// </summary>
        Task SaveEntitiesToDataFileAsync(string sessionId, IEnumerable<FileSystemEntryEntity> entities, CancellationToken cancellationToken);
        
        /// <summary>
        /// The log-event methods key only on userId, not on a session.
        /// </summary>
        Task<int> GetQueuedSplunkEventsCountAsync(string userId, CancellationToken cancellationToken);

        Task<IEnumerable<SplunkLogEntity>> PopQueuedSplunkEventsAsync(string userId, CancellationToken cancellationToken);
        
        Task<IEnumerable<SplunkLogEntity>> PopFailedSplunkEventsAsync(string userId, CancellationToken cancellationToken);

        Task SaveQueuedSplunkEventAsync(SplunkLogEntity entity, CancellationToken cancellationToken);
        
        Task SaveFailedSplunkEventAsync(IEnumerable<SplunkLogEntity> entities, CancellationToken cancellationToken);
        
        Task SaveImportSessionEntriesFromFile(Guid sessionId, CancellationToken cancellationToken);
    }
}
