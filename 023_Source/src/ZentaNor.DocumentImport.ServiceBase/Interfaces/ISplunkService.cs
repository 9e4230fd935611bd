/*
 * Contract for logging when a user's import session is started, finished, unloaded or restored,
 * plus controls to start and stop the service.
 */
using System.Threading.Tasks;
using ZentaNor.DocumentImport.DAL.Models;

namespace ZentaNor.DocumentImport.Interfaces
{
    public interface ISplunkService
    {
        void Start();
        Task LogSessionFinished(DocumentImportSessionEntity importSession, string userId);
        Task LogSessionUnloaded(DocumentImportSessionEntity importSession, string userId);
        Task LogSessionRestored(DocumentImportSessionEntity importSession, string userId);
        Task LogSessionStarted(DocumentImportSessionEntity importSession, string userId);
        /// <summary>
        /// The flag chooses whether events still queued are uploaded when stopping.
        /// </summary>
        void Stop(bool uploadEventsInQueue);
    }
}
