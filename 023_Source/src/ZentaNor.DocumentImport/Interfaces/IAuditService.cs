/*
 * Audit hooks for session lifecycle events: started, paused, resumed, stopped and closed. Each
 * hook takes the whole session entity.
 */
using ZentaNor.DocumentImport.DAL.Models;

namespace ZentaNor.DocumentImport.Interfaces
{
    internal interface IAuditService
    {
        void LogSessionClosed(DocumentImportSessionEntity importSession);

        void LogSessionPaused(DocumentImportSessionEntity importSession);

        void LogSessionStopped(DocumentImportSessionEntity importSession);

        void LogSessionResumed(DocumentImportSessionEntity importSession);

        void LogSessionStarted(DocumentImportSessionEntity importSession);
    }
}
