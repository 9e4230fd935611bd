using System;
using System.ServiceModel;
using ZentaNor.LorsaZa.Common.Models;
using EchoingServiceFault = ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault;

namespace ZentaNor.LorsaZa.Common.Infrastructure.Handlers
{
    /// <summary>
    /// Starts the ZentaNor client (renviDex) when the LorsaZa application answers that its echoing service did not serve
    /// the request, and calls again.
    /// </summary>
    public class RestartEchoingClientHandler : RestartApplicationHandlerBase
    {
        protected override bool ShouldRestart(Exception exception)
        {
            return exception is FaultException<EchoingServiceFault>;
        }

        protected override bool IsApplicationLaunched()
        {
            return IsProcessRunning(EnvironmentHelper.EchoingClientPath);
        }

        protected override string GetApplicationPath()
        {
            return EnvironmentHelper.EchoingClientPath;
        }
    }
}
