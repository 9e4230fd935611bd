/*
 * Hands out the parallel executor that each new uploader is given.
 */
namespace ZentaNor.DocumentUploader.ParallelExecutor
{
    public interface IParallelExecutorFactory
    {
        IParallelExecutor Create();
    }
}
