/*
 * Retry policy for calls that fail with communication errors. It waits with a doubling delay, and
 * first starts the client executable from the configured path when the echoing client is not
 * running yet. A ManualResetEventSlim lets one caller at a time perform the restart step, and
 * every call waits for that step to finish before deciding. Retries stop at the configured count,
 * when no exception occurred, on the two service fault types, or on any exception that is not a
 * communication error.
 */
using System;
using System.Diagnostics;
using System.Threading;
using DecoratorAddin.Decorators;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Decorators.Contract;
using ZentaNor.Decorators.DecoratorSettings;
using ZentaNor.Decorators.Extensions;
using ZentaNor.Rest.Contracts.Models;
using System.ServiceModel;

namespace ZentaNor.Decorators
{
    public class RestartHostDecorator : IRestartHostDecorator
    {
        private readonly ManualResetEventSlim locker;

        private readonly IHostProcessSettings hostProcessSettings;
        private readonly RestartHostSettings restartHostSettings;
        private readonly IEnvironmentHelper environmentHelper;

        public RestartHostDecorator(
            IHostProcessSettings hostProcessSettings,
            RestartHostSettings restartHostSettings,
            IEnvironmentHelper environmentHelper)
        {
            locker = new ManualResetEventSlim(true);
            this.hostProcessSettings = hostProcessSettings;
            this.restartHostSettings = restartHostSettings;
            this.environmentHelper = environmentHelper;
        }

        public bool ShouldRetry(CallInformation callInfo, RetryContext retryContext)
        {
            locker.Wait();
            // The delay uses the count before the increment: with MinimumDelay 500, counts 0, 1
            // and 2 give 500, 1000 and 2000 ms.
            var currentDelay = restartHostSettings.MinimumDelay * (int)Math.Pow(2, retryContext.RetryCount);

            retryContext.RetryCount++;

            // With RetryCount 3, counts 1 and 2 retry and 3 stops, so there are at most two
            // retries. The fault types derive from CommunicationException, so they are ruled out
            // before the communication test.
            if (retryContext.RetryCount >= restartHostSettings.RetryCount ||
                retryContext.Exception == null ||
                (retryContext.Exception != null && HasFaultException(retryContext.Exception)) ||
                !HasServiceNotRespondException(retryContext.Exception))
            {
                return false;
            }

            var resetByThisCall = false;
            try
            {
                // Records whether this call closed the gate, so the finally only reopens a gate
                // this call owns. A caller that loses the race skips the restart and still
                // retries.
                if (resetByThisCall = locker.ResetIfSet())
                {
                    // Throws when no client path is configured; the gate is still reopened and the
                    // exception leaves ShouldRetry.
                    var filePath = GetClientFullFilePath();
                    if (environmentHelper.IsEchoingClientAlreadyLaunched())
                    {
                        Thread.Sleep(currentDelay);
                    }
                    else
                    {
                        var processInfo = new ProcessStartInfo(filePath) { UseShellExecute = false };
                        // WaitForInputIdle waits at most currentDelay milliseconds for the started
                        // process.
                        Process.Start(processInfo).WaitForInputIdle(currentDelay);
                    }
                }
                return true;
            }
            finally
            {
                if (resetByThisCall)
                {
                    locker.Set();
                }
            }
        }

        private static bool HasServiceNotRespondException(Exception exception)
        {
            return exception is EndpointNotFoundException || exception is CommunicationException;
        }

        private static bool HasFaultException(Exception exception)
        {
            return exception is FaultException<EchoingServiceFault> || exception is FaultException<EchoingServiceRestResponseFault>;
        }

        private string GetClientFullFilePath()
        {
            var filePath = hostProcessSettings.EchoingClientPath;
            if (string.IsNullOrEmpty(filePath))
            {
                throw new Exception("ZentaNor.Client is not installed");
            }
            return filePath;
        }

        public void Dispose()
        {
            if (locker != null)
            {
                locker.Dispose();
            }
        }
    }
}
