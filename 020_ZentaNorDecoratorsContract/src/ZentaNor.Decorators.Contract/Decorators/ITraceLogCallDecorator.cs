using DecoratorAddin.Decorators;

namespace ZentaNor.Decorators.Contract
{
    /// <summary>
    /// Traces the call, its arguments, its result or exception and its duration
    /// </summary>
    public interface ITraceLogCallDecorator : IMethodEntryDecorator, IMethodExitWithReturnValueDecorator, IExceptionHandlerDecorator
    {
    }
}
