using DecoratorAddin.Decorators;

namespace ZentaNor.Decorators.Contract
{
    /// <summary>
    /// Reports connection issues of an operation to the global events
    /// </summary>
    public interface IOperationConnectionIssueDecorator : IExceptionHandlerDecorator, IMethodExitWithReturnValueDecorator
    {
    }
}
