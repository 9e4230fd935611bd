using System;

namespace DecoratorAddin.Decorators
{
    /// <summary>
    /// The first handler that returns true ends the chain, so handler order matters.
    /// </summary>
    public interface IExceptionHandlerDecorator : IDecorator
    {
        /// <summary>
        /// All OnException implementations are chained and called one by one until one
        /// of them returns true. 
        /// </summary>
        bool OnException(CallInformation callInfo, Exception exception);
    }
}
