/*
 * Per-user maintenance control: Start returns a bool, Stop takes no user, and purges are queued by
 * user id.
 */
namespace ZentaNor.DocumentImport.Contracts.Interfaces
{
    public interface IDocumentImportMaintenanceService
    {
        bool Start(string userId);

        void Stop();

        void EnqueueSessionsPurge(string userId);
    }
}
