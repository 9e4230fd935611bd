using DecoratorAddin.Attributes;

namespace ZentaNor.Decorators.Contract
{
    /// <summary>
    /// Aspect written [TraceLogCallDecorator]: traces the call (ITraceLogCallDecorator)
    /// </summary>
    public class TraceLogCallDecoratorAttribute : AspectAttribute
    {
        public TraceLogCallDecoratorAttribute()
        {
            Decorators = new[] { typeof(ITraceLogCallDecorator) };
        }
    }
}
