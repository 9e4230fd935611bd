/*
 * Starts delegates through Task.Factory, which uses the current task scheduler (the thread pool
 * unless called from a task on another scheduler), and offers a blocking sleep; one class serves
 * both ITaskFactoryHelper interfaces.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using ZentaNor.Client.Common.Contracts.Interfaces;

namespace ZentaNor.Client.Common.Infrastructure
{
    /// <summary>
    /// Runs work on the thread pool for the client (the client's side of <see cref="ITaskFactoryHelper"/>).
    /// </summary>
    public class TaskFactoryHelper : ITaskFactoryHelper, Interfaces.ITaskFactoryHelper
    {
        public Task StartNew(Action action)
        {
            return Task.Factory.StartNew(action);
        }

        public Task StartNew(Action action, Action<Exception> exceptionAction)
        {
            // The catch runs inside the task, so an exception from action goes to exceptionAction
            // and the task completes normally; only an exception from exceptionAction itself
            // faults the task.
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

        public Task StartNew(Action action, TaskCreationOptions creationOptions)
        {
            return Task.Factory.StartNew(action, creationOptions);
        }

        public Task StartNew(Action<object> action, object state, TaskCreationOptions creationOptions)
        {
            return Task.Factory.StartNew(action, state, creationOptions);
        }

        public Task<TResult> StartNew<TResult>(Func<TResult> function)
        {
            return Task.Factory.StartNew(function);
        }

        /// <summary>
        /// Blocks the calling thread.
        /// </summary>
        public void ThreadSleep(int millisecondsTimeout)
        {
            Thread.Sleep(millisecondsTimeout);
        }
    }
}
