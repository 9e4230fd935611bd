/*
 * Declares a contract for starting an import for a given user, then pausing, resuming or stopping
 * it.
 */
namespace ZentaNor.Client.BusinessLogic.DocumentImport
{
    public interface IDocumentImportService
    {
        void Start(string currentUserId);
        void Pause();
        void Resume();
        void Stop();
    }
}
