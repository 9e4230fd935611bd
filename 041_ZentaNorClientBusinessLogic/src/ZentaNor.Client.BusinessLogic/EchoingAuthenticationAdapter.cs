/*
 * Ties authentication to the echoing process: a user name is reported only once the process
 * settles in a state other than stopped, and whether authentication is enabled or disabled follows
 * that process.
 */
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Rest.Infrastructure.Interfaces;
using System.Threading;

namespace ZentaNor.Client.BusinessLogic;

public class EchoingAuthenticationAdapter : AuthenticationAdapter
{
    public EchoingAuthenticationAdapter(IOAuthUtilities utilities,
        IEchoingProcess echoing,
        IAuthenticationStorageAdapter authenticationStorageAdapter,
        IUserAdapter userAdapter,
        IExceptionLogger exceptionLogger,
        IClientData clientData,
        IOAuthLocker oAuthLocker)
        : base(utilities, authenticationStorageAdapter, userAdapter, echoing, exceptionLogger, clientData, oAuthLocker)
    {
    }

    public override string GetAuthenticatedUserName()
    {
        // Blocks the calling thread, checking every 100 ms, until the process leaves a starting or
        // stopping transition.
        while (Echoing.State == EchoingState.StartingInProgress || Echoing.State == EchoingState.StopingInProgress)
        {
            Thread.Sleep(100);
        }

        // A stopped process yields no authenticated user, so null is returned without consulting
        // the base class.
        if (Echoing.State == EchoingState.Stopped)
        {
            return null;
        }

        return base.GetAuthenticatedUserName();
    }

    public override bool IsAuthenticationEnabled()
    {
        return Echoing.IsAuthenticationEnabled;
    }

    public override void DisableAuthentication()
    {
        // Disabling authentication is done by stopping the echoing process.
        Echoing.Stop(false);
    }
}
