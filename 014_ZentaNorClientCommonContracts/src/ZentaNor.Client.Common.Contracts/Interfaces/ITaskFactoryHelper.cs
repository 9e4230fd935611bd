/*
 * Wraps task creation with overloads for plain actions, an exception callback, creation options,
 * state objects and result-returning functions, plus a thread sleep.
 */
using System;
using System.Threading.Tasks;

namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface ITaskFactoryHelper
    {
        Task StartNew(Action action);
        Task StartNew(Action action, Action<Exception> exceptionAction);
        Task StartNew(Action action, TaskCreationOptions creationOptions);
        Task StartNew(Action<object> action, object state, TaskCreationOptions creationOptions);

        Task<TResult> StartNew<TResult>(Func<TResult> function);
        void ThreadSleep(int millisecondsTimeout);
    }
}
