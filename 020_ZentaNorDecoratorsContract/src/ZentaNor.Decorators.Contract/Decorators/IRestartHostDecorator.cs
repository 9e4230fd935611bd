using System;
using DecoratorAddin.Decorators;

namespace ZentaNor.Decorators.Contract
{
    /// <summary>
    /// Restarts the echoing host and retries the call when the host could not be reached
    /// </summary>
    public interface IRestartHostDecorator : IRetryDecorator, IDisposable
    {
    }
}
