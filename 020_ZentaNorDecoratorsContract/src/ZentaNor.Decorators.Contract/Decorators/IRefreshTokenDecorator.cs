using System;
using DecoratorAddin.Decorators;

namespace ZentaNor.Decorators.Contract
{
    /// <summary>
    /// Refreshes the access token and retries the call when the server answers unauthorized
    /// </summary>
    public interface IRefreshTokenDecorator : IRetryDecorator, IDisposable
    {
    }
}
