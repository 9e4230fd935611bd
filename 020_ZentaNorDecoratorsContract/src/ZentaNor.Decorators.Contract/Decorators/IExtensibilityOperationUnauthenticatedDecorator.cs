using DecoratorAddin.Decorators;

namespace ZentaNor.Decorators.Contract
{
    /// <summary>
    /// Signs in again for an extensibility (COM) client and retries the call when the operation is unauthenticated
    /// </summary>
    public interface IExtensibilityOperationUnauthenticatedDecorator : IOperationUnauthenticatedDecorator
    {
    }
}
