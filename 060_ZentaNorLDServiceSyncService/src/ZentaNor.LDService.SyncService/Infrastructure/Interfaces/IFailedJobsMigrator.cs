/*
 * Contract for rebuilding the per-cabinet failed-job tracking sets.
 */
namespace ZentaNor.LDService.SyncService.Infrastructure.Interfaces
{
    public interface IFailedJobsMigrator
    {
        void PopulateFailedJobsTracker();
    }
}
