/*
 * Runs a list of functions with Parallel.For and stores each result at its index, so results come
 * back in input order. A semaphore held by the instance caps how many run at once across every
 * concurrent Execute call on it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace ZentaNor.DocumentUploader.ParallelExecutor
{
    public class ParallelExecutor : IParallelExecutor
    {
        private readonly int maxThreads;
        private readonly SemaphoreSlim slots;

        public ParallelExecutor(int maxThreads)
        {
            // A configured 0 or less still allows one at a time.
            this.maxThreads = Math.Max(1, maxThreads);
            slots = new SemaphoreSlim(this.maxThreads, this.maxThreads);
        }

        public IList<T> Execute<T>(IList<Func<T>> functions, CancellationToken cancellationToken)
        {
            var results = new T[functions.Count];
            var options = new ParallelOptions { MaxDegreeOfParallelism = maxThreads, CancellationToken = cancellationToken };

            Parallel.For(0, functions.Count, options, index =>
            {
                // the slots are shared by every upload that uses this executor
                slots.Wait(cancellationToken);
                // Wait stays outside the try, so a cancelled wait, which throws, never releases a
                // slot it did not take.
                try
                {
                    results[index] = functions[index]();
                }
                finally
                {
                    slots.Release();
                }
            });

            return results;
        }
    }
}
