/*
 * Resolves jobs from the SimpleInjector container. Run gets a TJob and calls the given expression
 * on it right away, on the calling thread, instead of queueing it. GetDeleteDocumentJob hands back
 * a resolved DeleteDocumentJob.
 */
using System;
using System.Linq.Expressions;
using SimpleInjector;
using ZentaNor.LDService.SyncService.Infrastructure.Interfaces;
using ZentaNor.LDService.SyncService.Jobs;

namespace ZentaNor.LDService.SyncService.Infrastructure
{
    internal class ServiceJobFactory : IServiceJobFactory
    {
        private readonly Container container;

        public ServiceJobFactory(Container container)
        {
            this.container = container;
        }

        public void Run<TJob>(Expression<Action<TJob>> methodCall) where TJob : BaseServiceJob
        {
            // Compiling turns the expression tree into a delegate on each call; an exception from
            // the job reaches the caller of Run.
            methodCall.Compile()((TJob)container.GetInstance(typeof(TJob)));
        }

        public DeleteDocumentJob GetDeleteDocumentJob()
        {
            return (DeleteDocumentJob)container.GetInstance(typeof(DeleteDocumentJob));
        }
    }
}
