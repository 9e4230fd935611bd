using DecoratorAddin.Decorators;

namespace ZentaNor.Decorators.Contract
{
    /// <summary>
    /// Reports connection issues of an extensibility (COM) operation
    /// </summary>
    public interface IExtensibilityOperationConnectionIssueDecorator : IOperationConnectionIssueDecorator
    {
    }
}
