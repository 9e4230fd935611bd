using DecoratorAddin.Decorators;

namespace ZentaNor.Decorators.Contract
{
    /// <summary>
    /// Serves the methods marked with ContentCacheMethod from the content cache
    /// </summary>
    public interface IContentCacheDecorator : ISkipExecutionDecorator, IUpdateReturnValueDecorator, IExceptionHandlerDecorator
    {
    }
}
