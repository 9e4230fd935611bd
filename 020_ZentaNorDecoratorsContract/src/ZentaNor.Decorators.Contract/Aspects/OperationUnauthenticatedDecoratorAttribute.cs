using DecoratorAddin.Attributes;

namespace ZentaNor.Decorators.Contract
{
    /// <summary>
    /// Aspect written [OperationUnauthenticatedDecorator]: signs in again and retries an unauthenticated call (IOperationUnauthenticatedDecorator)
    /// </summary>
    public class OperationUnauthenticatedDecoratorAttribute : AspectAttribute
    {
        public OperationUnauthenticatedDecoratorAttribute()
        {
            Decorators = new[] { typeof(IOperationUnauthenticatedDecorator) };
        }
    }
}
