// Stand-in for Enterprise Library's ExceptionManager and ExceptionPolicyFactory
// (Microsoft.Practices.EnterpriseLibrary.ExceptionHandling). The policies of the suite's configuration files are not in its
// source; each policy that the code names gets the plain set-up its names ("LogException", ...) ask for: its handler logs
// the exception through the Logging block under the policy's name, with a handling instance id, and the caller is not asked
// to rethrow (post-handling action None).
using System;
using System.Collections.Generic;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Logging;

namespace Microsoft.Practices.EnterpriseLibrary.ExceptionHandling
{
    public interface IExceptionHandler
    {
        Exception HandleException(Exception exception, Guid handlingInstanceId);
    }

    public class ExceptionManager
    {
        private readonly Func<string, IEnumerable<IExceptionHandler>> policyHandlers;

        internal ExceptionManager(Func<string, IEnumerable<IExceptionHandler>> policyHandlers)
        {
            this.policyHandlers = policyHandlers;
        }

        /// <summary>Runs the policy's handlers on the exception; true when the caller should rethrow it.</summary>
        public bool HandleException(Exception exceptionToHandle, string policyName)
        {
            if (exceptionToHandle == null)
            {
                throw new ArgumentNullException(nameof(exceptionToHandle));
            }

            var handlingInstanceId = Guid.NewGuid();
            var exception = exceptionToHandle;
            foreach (var handler in policyHandlers(policyName))
            {
                exception = handler.HandleException(exception, handlingInstanceId);
            }

            return false;
        }
    }

    public class ExceptionPolicyFactory
    {
        public ExceptionPolicyFactory()
        {
        }

        public ExceptionPolicyFactory(IConfigurationSource configurationSource)
        {
        }

        public ExceptionManager CreateManager() => new ExceptionManager(policyName => new IExceptionHandler[] { new LoggingExceptionHandler(policyName) });
    }

    /// <summary>Writes the exception, with its handling instance id, to a log category.</summary>
    internal class LoggingExceptionHandler : IExceptionHandler
    {
        private readonly string logCategory;

        public LoggingExceptionHandler(string logCategory)
        {
            this.logCategory = logCategory;
        }

        public Exception HandleException(Exception exception, Guid handlingInstanceId)
        {
            Logger.Write(new LogEntry
            {
                Message = $"HandlingInstanceID: {handlingInstanceId}{Environment.NewLine}{exception}",
                Categories = { logCategory },
                ExtendedProperties = { ["HandlingInstanceID"] = handlingInstanceId }
            });
            return exception;
        }
    }
}
