using DecoratorAddin.Decorators;

namespace ZentaNor.Decorators.Contract
{
    /// <summary>
    /// Skips the operation in offline mode and reports the errors of its result
    /// </summary>
    public interface IOperationErrorDecorator : ISkipExecutionDecorator, IMethodExitWithReturnValueDecorator
    {
    }
}
