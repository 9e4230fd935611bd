using System;
using System.ServiceModel;

namespace ZentaNor.LorsaZa.Common.Infrastructure.Handlers
{
    /// <summary>
    /// Starts the LorsaZa application when its communication service does not answer, and calls again.
    /// </summary>
    public class RestartLorsaZaApplicationHandler : RestartApplicationHandlerBase
    {
        protected override bool ShouldRestart(Exception exception)
        {
            return !(exception is FaultException) && (exception is EndpointNotFoundException || exception is CommunicationException);
        }

        protected override bool IsApplicationLaunched()
        {
            return IsProcessRunning(EnvironmentHelper.LorsaZaApplicationPath);
        }

        protected override string GetApplicationPath()
        {
            return EnvironmentHelper.LorsaZaApplicationPath;
        }
    }
}
