using DecoratorAddin.Attributes;

namespace ZentaNor.Decorators.Contract
{
    /// <summary>
    /// Aspect: reports connection issues of the call (IOperationConnectionIssueDecorator)
    /// </summary>
    public class OperationConnectionIssue : AspectAttribute
    {
        public OperationConnectionIssue()
        {
            Decorators = new[] { typeof(IOperationConnectionIssueDecorator) };
        }
    }
}
