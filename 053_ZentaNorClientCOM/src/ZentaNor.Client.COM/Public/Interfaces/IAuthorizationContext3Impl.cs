/*
 * Empty interface that extends IAuthorizationContext3 and declares nothing of its own.
 */
namespace ZentaNor.Client.COM.Interfaces;

public interface IAuthorizationContext3Impl : IAuthorizationContext3
{
}
