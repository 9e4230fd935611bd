/*
 * Empty interface that extends IAuthorizationContext2 and declares nothing of its own.
 */
namespace ZentaNor.Client.COM.Interfaces;

public interface IAuthorizationContext2Impl : IAuthorizationContext2
{
}
