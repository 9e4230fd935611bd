/*
 * Gives out either one lazily built executor shared by all callers, which keeps all uploads
 * together within MaxThreads, or a new executor per call with its own limit, as the factory
 * configuration says.
 */
using System;
using ZentaNor.DocumentUploader.Contracts.Interfaces;

namespace ZentaNor.DocumentUploader.ParallelExecutor
{
    public class ParallelExecutorFactory : IParallelExecutorFactory
    {
        private readonly IParallelExecutorConfiguration configuration;
        private readonly Lazy<IParallelExecutor> singleExecutor;
        private readonly bool useSingleExecutor;

        public ParallelExecutorFactory(IParallelExecutorConfiguration configuration, IParallelExecutorFactoryConfiguration factoryConfiguration)
        {
            this.configuration = configuration;
            useSingleExecutor = factoryConfiguration.UseSingleExecutor;
            singleExecutor = new Lazy<IParallelExecutor>(() => new ParallelExecutor(configuration.MaxThreads));
        }

        public IParallelExecutor Create()
        {
            // In shared mode MaxThreads is read once, at the first call; otherwise it is read on
            // every call.
            return useSingleExecutor ? singleExecutor.Value : new ParallelExecutor(configuration.MaxThreads);
        }
    }
}
