using DecoratorAddin.Attributes;

namespace ZentaNor.Decorators.Contract
{
    /// <summary>
    /// Aspect written [ITraceLogCallDecorator]: traces the call (ITraceLogCallDecorator)
    /// </summary>
    public class ITraceLogCallDecoratorAttribute : AspectAttribute
    {
        public ITraceLogCallDecoratorAttribute()
        {
            Decorators = new[] { typeof(ITraceLogCallDecorator) };
        }
    }
}
