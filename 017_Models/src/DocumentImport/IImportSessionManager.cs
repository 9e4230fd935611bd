/*
 * Manages a user's import sessions, from creation to reporting. CreateNewItems turns TreeItem
 * lists into ImportSessionItem lists, which is the type SaveNewSession takes as rootItems. After
 * that, a session is activated, queued, started, paused, cancelled or finished per user, and
 * retries are selected by item Guids. Reads return either ImportSession with its item tree or the
 * lighter ImportSessionShort.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using ZentaNor.DocumentImport.Contracts.Models;

namespace ZentaNor.DocumentImport.Contracts.Interfaces
{
    public interface IImportSessionManager
    {
        /// <summary>
        /// Runs synchronously, unlike ActivateSession. destinationType is a plain int rather than
        /// an enum.
        /// </summary>
        ImportSession SaveNewSession(
            string userId,
            string destinationId,
            int destinationType,
            string destinationName,
            string destinationCabinetId,
            string destinationRepositoryId,
            List<DocumentImportProfileAttribute> profileAttributes,
            List<ImportSessionItem> rootItems,
            CancellationToken cancellationToken);

        Task<ImportSessionShort> ActivateSession(string userId, Guid sessionId, CancellationToken cancellationToken);

        void QueueSession(string userId, Guid sessionId);

        ImportSession GetActiveSession(string userId, CancellationToken cancellationToken);

        ImportSessionShort GetSession(string userId, Guid sessionId, CancellationToken cancellationToken);

        List<ImportSessionItem> GetSessionItems(string userId, Guid sessionId, CancellationToken cancellationToken);

        IList<ImportSessionShort> GetUserSessions(string userId);

        ImportSessionProgressInfo GetImportSessionProgressInfo(string userId, Guid sessionId, CancellationToken cancellationToken);

        void DeleteSession(string userId, Guid sessionId);
        
        List<ImportSessionItem> CreateNewItems(List<TreeItem> items, CancellationToken cancellationToken);
        
        void ValidateOnChildRemoval(ImportSessionItem parentItem);

        void Start(string userId);
        
        void Stop(string userId);
        
        void EnqueueActiveImportSession(string userId);
        
        /// <summary>
        /// ActivateSession and this method are the only members that return tasks; the other
        /// control calls run synchronously.
        /// </summary>
        Task<bool> CancelSessionUpload(string userId);

        void PauseImportSession(string userId);

        ImportSessionShort FinishImportSession(string userId, bool deleteSessionOnFinishing);
        
        void Retry(string userId, IEnumerable<Guid> ids, bool isUserAction);

        void CancelRetries(string userId, IEnumerable<Guid> ids);
        
        /// <summary>
        /// Takes no user id, unlike CancelRetries, so its scope is not narrowed to one user.
        /// </summary>
        void CancelAllRetries();

        /// <summary>
        /// Returns a string, as do both report-folder getters below.
        /// </summary>
        string GenerateImportSessionReports(string userId, bool markReportAsFinal);

        string GetActiveImportSessionReportsFolder(string userId);

        string GetReportsRootFolder();
        
        void AllowToDeleteSessions(string userId, IEnumerable<Guid> sessionIds);
    }
}
