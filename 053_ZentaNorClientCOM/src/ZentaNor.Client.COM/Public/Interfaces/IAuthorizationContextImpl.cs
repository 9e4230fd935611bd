/*
 * Extends IAuthorizationContext with CLR login-result and logout events.
 */
namespace ZentaNor.Client.COM.Interfaces;

public interface IAuthorizationContextImpl : IAuthorizationContext
{
    event LoginResultEventHandler LoginResultEvent;

    event LogoutEventHandler LogoutEvent;
}
