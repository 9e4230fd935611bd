using System;
using System.Threading;
using System.Threading.Tasks;
using ZentaNor.DocumentImport.Interfaces;

namespace ZentaNor.DocumentImport.Helpers
{
    /// <summary>
    /// Class implements <see cref="ITaskFactoryHelper"/> interface to provide <see cref="Task"/> run capabilities.
    /// </summary>
    public class TaskFactoryHelper : ITaskFactoryHelper
    {
        /// <summary>
        /// Queue the specified work to run on a ThreadPool thread and returns Task handle for that work.
        /// </summary>
        /// <param name="action">The work to execute asynchronously.</param>
        /// <param name="cancellationToken">token</param>
        /// <returns>A Task that represents the work queued to execute on ThreadPool.</returns>
        public Task StartNew(Action action, CancellationToken cancellationToken)
        {
            // Task.Factory.StartNew uses TaskScheduler.Current, which is the thread pool only when
            // not called from a task running on another scheduler. A token canceled before start
            // leaves the action unrun.
            return Task.Factory.StartNew(action, cancellationToken);
        }

        /// <summary>
        /// Queue the specified work to run on a ThreadPool thread and returns Task handle for that work.
        /// </summary>
        /// <param name="action">The work to execute asynchronously.</param>
        /// <param name="exceptionAction">The action being executed before the work when exception occurs.</param>
        /// <returns>A Task that represents the work queued to execute on ThreadPool.</returns>
        public Task StartNew(Action action, Action<Exception> exceptionAction)
        {
            // Exceptions go to exceptionAction and the task completes normally. The task faults
            // only if exceptionAction itself throws.
            return Task.Factory.StartNew(() =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    exceptionAction(ex);
                }
            });
        }

        /// <summary>
        /// Queue the specified work to run on a ThreadPool thread and returns Task handle for that work.
        /// </summary>
        /// <param name="action">The work to execute asynchronously.</param>
        /// <param name="creationOptions">TaskCreationOptions</param>
        /// <returns>A Task that represents the work queued to execute on ThreadPool.</returns>
        public Task StartNew(Action action, TaskCreationOptions creationOptions)
        {
            // With LongRunning the scheduler may run the action on a dedicated thread instead of
            // the pool.
            return Task.Factory.StartNew(action, creationOptions);
        }

        /// <summary>
        /// Queue the specified work to run on a ThreadPool thread and returns Task handle for that work.
        /// </summary>
        /// <param name="action">The work to execute asynchronously.</param>
        /// <param name="creationOptions">TaskCreationOptions</param>
        /// <returns>A Task that represents the work queued to execute on ThreadPool.</returns>
        public Task StartNew(Action<object> action, object state, TaskCreationOptions creationOptions)
        {
            return Task.Factory.StartNew(action, state, creationOptions);
        }

        /// <summary>
        /// Creates and starts a task.
        /// </summary>
        /// <typeparam name="TResult">The type of the result available through the task.</typeparam>
        /// <param name="function">The function representing the work to be executed asynchronously.</param>
        /// <returns>Task</returns>
        public Task<TResult> StartNew<TResult>(Func<TResult> function)
        {
            // If function returns a Task, the result is a nested task that completes before the
            // inner work does.
            return Task.Factory.StartNew(function);
        }

        /// <summary>
        /// Suspends the current thread for a specified time.
        /// </summary>
        /// <param name="millisecondsTimeout">The number of milliseconds for which the thread is blocked.</param>
        public void ThreadSleep(int millisecondsTimeout)
        {
            // Blocks the calling thread for the whole timeout. Zero only yields the rest of the
            // time slice.
            Thread.Sleep(millisecondsTimeout);
        }
    }
}
