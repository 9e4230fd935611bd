using System;
using DecoratorAddin.Decorators;

namespace ZentaNor.Decorators.Contract
{
    /// <summary>
    /// Asks the user to sign in again and retries the call when the operation is unauthenticated
    /// </summary>
    public interface IOperationUnauthenticatedDecorator : IRetryDecorator, IDisposable
    {
    }
}
