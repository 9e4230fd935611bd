/*
 * Retries intercepted calls that fail because the service cannot be reached, making at most
 * RetryCount calls in total. Before each retry, the one call that resets the ManualResetEventSlim
 * starts the client executable, or only sleeps if a named mutex shows the client is already
 * running. Other calls wait at the gate and then retry. Errors while starting the client come back
 * as an exception result rather than being thrown.
 */
namespace ZentaNor.Client.Common.Infrastructure
{
    using JetBrains.Annotations;

    using Microsoft.Practices.Unity.InterceptionExtension;

    using Interfaces;

    using Models;

    using System;
    using System.ServiceModel;
    using System.Threading;

    using Helpers;
    using ZentaNor.Decorators.Extensions;

    public class RestartHostHandler : ICallHandler, IDisposable
    {
        private const int MILLISECONDS_IN_SECOND = 1000;
        private readonly ManualResetEventSlim locker;
        private readonly IHostProcessSettings hostProcessSettings;

        public RestartHostHandler(IHostProcessSettings hostProcessSettings)
        {
            this.hostProcessSettings = hostProcessSettings;
            locker = new ManualResetEventSlim(true);
        }

        public IMethodReturn Invoke(IMethodInvocation input, GetNextHandlerDelegate getNext)
        {
            var getNextInvoke = getNext();
            // Decremented after every call, so RetryCount 3 allows three calls, and zero or less
            // allows just one.
            int retries = RetryCount;

            while (true)
            {
                locker.Wait();
                var message = getNextInvoke(input, getNext);
                retries--;

                // FaultException derives from CommunicationException, so the fault-contract check
                // comes first. A service that answered with a fault is therefore returned without
                // a retry.
                if (retries <= 0 || message.Exception == null || HasFaultException(message.Exception) ||
                    !HasServiceNotRespondException(message.Exception))
                {
                    return message;
                }

                bool resetByThisCall = false;
                try
                {
                    if (resetByThisCall = locker.ResetIfSet())
                    {
                        // Read before the running check, so an empty client path fails even when
                        // the client is already running.
                        string clientFullFilePath = GetClientFullFilePath();
                        if (IsEchoingClientAlreadyLaunched())
                        {
                            // WaitForServiceRunDelay is in seconds. Launching waits up to the same
                            // time for the new process to reach input idle.
                            Thread.Sleep(WaitForServiceRunDelay * MILLISECONDS_IN_SECOND);
                        }
                        else
                        {
                            System.Diagnostics.Process.Start(
                                new System.Diagnostics.ProcessStartInfo(clientFullFilePath) {UseShellExecute = false})
                                     .WaitForInputIdle(WaitForServiceRunDelay * MILLISECONDS_IN_SECOND);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Covers a missing client path, start failures and unexpected mutex errors.
                    return input.CreateExceptionMethodReturn(ex);
                }
                finally
                {
                    // Only the call that reset the gate sets it again.
                    if (resetByThisCall)
                    {
                        locker.Set();
                    }
                }
            }
        }

        private static bool HasServiceNotRespondException(Exception exception)
        {
            return (exception is EndpointNotFoundException) || (exception is CommunicationException);
        }

        private static bool HasFaultException(Exception exception)
        {
            return (exception is FaultException<EchoingServiceFault>) ||
                   (exception is FaultException<EchoingServiceRestResponseFault>);
        }

        private static bool IsEchoingClientAlreadyLaunched()
        {
            try
            {
                // Opening the client's named mutex only succeeds while some process holds it.
                // WaitHandleCannotBeOpenedException means no such mutex exists.
                using (Mutex.OpenExisting(EnvironmentHelper.EchoingClientMutexName, System.Security.AccessControl.MutexRights.ReadPermissions))
                {
                    return true;
                }
            }
            catch (WaitHandleCannotBeOpenedException)
            {
                return false;
            }
        }

        private string GetClientFullFilePath()
        {
            string dradaZoFullPath = hostProcessSettings.EchoingClientPath;

            if (string.IsNullOrEmpty(dradaZoFullPath))
            {
                // Caught by Invoke and returned as an exception result.
                throw new Exception("ZentaNor.Client is not installed");
            }

            return dradaZoFullPath;
        }

        public void Dispose()
        {
            locker?.Dispose();
        }

        public int Order { get; set; }
        /// <summary>
        /// Total number of calls allowed, including the first.
        /// </summary>
        public int RetryCount { get; set; }
        public int WaitForServiceRunDelay { get; set; }
    }
}
