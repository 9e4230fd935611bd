using DecoratorAddin.Attributes;

namespace ZentaNor.Decorators.Contract
{
    /// <summary>
    /// Aspect written [OperationConnectionIssueDecorator]: reports connection issues of the call (IOperationConnectionIssueDecorator)
    /// </summary>
    public class OperationConnectionIssueDecoratorAttribute : AspectAttribute
    {
        public OperationConnectionIssueDecoratorAttribute()
        {
            Decorators = new[] { typeof(IOperationConnectionIssueDecorator) };
        }
    }
}
