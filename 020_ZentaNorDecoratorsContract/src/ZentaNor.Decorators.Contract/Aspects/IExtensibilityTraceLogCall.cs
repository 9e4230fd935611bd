using DecoratorAddin.Attributes;

namespace ZentaNor.Decorators.Contract
{
    /// <summary>
    /// Aspect: traces an extensibility (COM) call (IExtensibilityTraceLogCallDecorator)
    /// </summary>
    public class IExtensibilityTraceLogCall : AspectAttribute
    {
        public IExtensibilityTraceLogCall()
        {
            Decorators = new[] { typeof(IExtensibilityTraceLogCallDecorator) };
        }
    }
}
