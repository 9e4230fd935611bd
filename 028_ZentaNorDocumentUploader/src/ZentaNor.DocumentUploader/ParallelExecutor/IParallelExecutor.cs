using System;
using System.Collections.Generic;
using System.Threading;

namespace ZentaNor.DocumentUploader.ParallelExecutor
{
    public interface IParallelExecutor
    {
        /// <summary>
        /// Runs the functions at most the configured number at a time and returns their results in order.
        /// </summary>
        IList<T> Execute<T>(IList<Func<T>> functions, CancellationToken cancellationToken);
    }
}
