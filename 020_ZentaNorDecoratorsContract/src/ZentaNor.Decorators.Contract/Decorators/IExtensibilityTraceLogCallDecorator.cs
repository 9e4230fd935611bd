using DecoratorAddin.Decorators;

namespace ZentaNor.Decorators.Contract
{
    /// <summary>
    /// Traces the calls of the extensibility (COM) API into its own trace source
    /// </summary>
    public interface IExtensibilityTraceLogCallDecorator : ITraceLogCallDecorator
    {
    }
}
