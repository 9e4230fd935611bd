using DecoratorAddin.Attributes;

namespace ZentaNor.Decorators.Contract
{
    /// <summary>
    /// Aspect: signs in again and retries an unauthenticated call (IOperationUnauthenticatedDecorator)
    /// </summary>
    public class OperationUnauthenticated : AspectAttribute
    {
        public OperationUnauthenticated()
        {
            Decorators = new[] { typeof(IOperationUnauthenticatedDecorator) };
        }
    }
}
