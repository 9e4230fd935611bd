using DecoratorAddin.Decorators;

namespace ZentaNor.Decorators.Contract
{
    /// <summary>
    /// Retries an operation which the server asked to slow down or could not serve
    /// </summary>
    public interface IOperationRetryDecorator : IRetryDecorator
    {
    }
}
