/*
 * Read-only view of the scheduler's worker count setting.
 */
namespace ZentaNor.DocumentImport.Interfaces
{
    public interface ISchedulerConfiguration
    {
        int WorkerCount { get; }
    }
}
