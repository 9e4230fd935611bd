/*
 * Exposes one flag choosing whether to use a single executor.
 */
namespace ZentaNor.DocumentUploader.Contracts.Interfaces
{
    public interface IParallelExecutorFactoryConfiguration
    {
        bool UseSingleExecutor { get; }
    }
}
