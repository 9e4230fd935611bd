using System;
using System.Linq.Expressions;
using ZentaNor.LDService.SyncService.Jobs;

namespace ZentaNor.LDService.SyncService.Infrastructure.Interfaces
{
    internal interface IServiceJobFactory
    {
        /// <summary>
        /// Runs a job in the calling job, at once, instead of queueing it.
        /// </summary>
        void Run<TJob>(Expression<Action<TJob>> methodCall) where TJob : BaseServiceJob;

        DeleteDocumentJob GetDeleteDocumentJob();
    }
}
