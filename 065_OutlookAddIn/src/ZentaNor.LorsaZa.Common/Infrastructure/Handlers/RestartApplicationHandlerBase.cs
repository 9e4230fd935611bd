/*
 * Wraps a service call in a retry loop that starts or waits for the application behind the service
 * whenever a failure matches ShouldRestart. Synchronous failures are retried in Invoke. When the
 * call hands back a task, the task is replaced by one from CallOnAsync, which retries on the
 * awaited failure. Both loops draw on the same count. Restart is shared by both paths and
 * serialised by a lock, so concurrent failing calls do not start the application twice at once.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Unity.Interception.PolicyInjection.Pipeline;

namespace ZentaNor.LorsaZa.Common.Infrastructure.Handlers
{
    /// <summary>
    /// Calls on when a call to the LorsaZa service failed because an application that serves it is not running: starts that
    /// application (or, when it runs already, gives it time to come up) and calls again, at most <see cref="RetryCount"/> calls
    /// in all. The service adapters' calls are asynchronous, so a failure is looked for in the task they hand back as well.
    /// </summary>
    public abstract class RestartApplicationHandlerBase : ICallHandler
    {
        private const int MILLISECONDS_IN_SECOND = 1000;
        /// <summary>
        /// Open generic definition; it is closed over the call's Task&lt;T&gt; result type at run
        /// time with MakeGenericMethod.
        /// </summary>
        private static readonly MethodInfo callOnAsyncMethod = typeof(RestartApplicationHandlerBase).GetMethod(nameof(CallOnAsync), BindingFlags.NonPublic | BindingFlags.Instance);
        private readonly object restartLocker = new object();

        public int Order { get; set; }

        public int RetryCount { get; set; }

        public int WaitForServiceRunDelay { get; set; }

        public IMethodReturn Invoke(IMethodInvocation input, GetNextHandlerDelegate getNext)
        {
            var retries = RetryCount;

            while (true)
            {
                // Each pass counts as one call. With RetryCount 3 the calls leave 2, 1 and 0
                // retries, so a third matching failure is returned as is: three calls in all. A
                // RetryCount of 0 or 1 gives a single call.
                var message = getNext()(input, getNext);
                retries--;

                if (message.Exception == null && message.ReturnValue is Task task)
                {
                    var returnType = ((MethodInfo)input.MethodBase).ReturnType;
                    // A plain Task return uses CallOnAsync<object>, whose Task<object> is still a
                    // Task; a Task<T> return needs the reflected call so the replacement has the
                    // exact type the caller awaits.
                    message.ReturnValue = returnType.IsGenericType
                        ? callOnAsyncMethod.MakeGenericMethod(returnType.GetGenericArguments()[0]).Invoke(this, new object[] { input, getNext, task, retries })
                        : CallOnAsync<object>(input, getNext, task, retries);
                    return message;
                }

                if (retries <= 0 || message.Exception == null || !ShouldRestart(message.Exception))
                {
                    return message;
                }

                try
                {
                    Restart();
                }
                catch (Exception ex)
                {
                    // A failed start replaces the original failure in what the caller sees.
                    return input.CreateExceptionMethodReturn(ex);
                }
            }
        }

        /// <summary>
        /// Whether the failure shows that the application is not running.
        /// </summary>
        protected abstract bool ShouldRestart(Exception exception);

        protected abstract bool IsApplicationLaunched();

        protected abstract string GetApplicationPath();

        private async Task<T> CallOnAsync<T>(IMethodInvocation input, GetNextHandlerDelegate getNext, Task task, int retries)
        {
            while (true)
            {
                try
                {
                    await task;
                    // For a plain Task there is no result, so default is returned and discarded by
                    // the caller.
                    return task is Task<T> typedTask ? typedTask.Result : default(T);
                }
                catch (Exception ex) when (retries > 0 && ShouldRestart(ex))
                {
                }

                // Run on the thread pool because Restart sleeps or waits for the new process,
                // which would otherwise block the thread that continues the await.
                await Task.Run(() => Restart());

                var message = getNext()(input, getNext);
                retries--;

                if (message.Exception != null)
                {
                    // A call that fails before returning a task is not retried here; it surfaces
                    // as the awaited task's exception.
                    throw message.Exception;
                }

                task = (Task)message.ReturnValue;
            }
        }

        private void Restart()
        {
            lock (restartLocker)
            {
                if (IsApplicationLaunched())
                {
                    // The application is up but its service may not answer yet;
                    // WaitForServiceRunDelay is in seconds, so 5 waits 5000 ms.
                    Thread.Sleep(WaitForServiceRunDelay * MILLISECONDS_IN_SECOND);
                }
                else
                {
                    var applicationPath = GetApplicationPath();
                    if (string.IsNullOrEmpty(applicationPath) || !File.Exists(applicationPath))
                    {
                        throw new FileNotFoundException("The application to start is not installed.", applicationPath);
                    }

                    // WaitForInputIdle bounds the wait to the same delay rather than waiting
                    // indefinitely for the process to settle.
                    Process.Start(new ProcessStartInfo(applicationPath) { UseShellExecute = false })
                           .WaitForInputIdle(WaitForServiceRunDelay * MILLISECONDS_IN_SECOND);
                }
            }
        }

        protected static bool IsProcessRunning(string applicationPath)
        {
            // Matches by process name only: a path ending in "ZentaNor.LorsaZa.Application.exe"
            // looks for "ZentaNor.LorsaZa.Application", wherever that process was started from.
            return !string.IsNullOrEmpty(applicationPath)
                   && Process.GetProcessesByName(Path.GetFileNameWithoutExtension(applicationPath)).Length > 0;
        }
    }
}
