/*
 * Exposes a maximum thread count for a parallel executor.
 */
namespace ZentaNor.DocumentUploader.Contracts.Interfaces
{
    public interface IParallelExecutorConfiguration
    {
        int MaxThreads { get; }
    }
}
