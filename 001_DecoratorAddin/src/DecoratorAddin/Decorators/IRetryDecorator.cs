using DecoratorAddin.Attributes;

namespace DecoratorAddin.Decorators
{
    /// <summary>
    /// Nothing here bounds the attempts; RetryContext.RetryCount is what an implementation can stop
    /// on.
    /// </summary>
    public interface IRetryDecorator : IDecorator
    {
        /// <summary>
        /// Returns true if the method should be invoked again. The retry context holds
        /// the retry count, the last exception and the last result
        /// </summary>
        bool ShouldRetry(CallInformation callInfo, RetryContext retryContext);
    }
}
