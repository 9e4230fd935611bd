using DecoratorAddin.Attributes;

namespace ZentaNor.Decorators.Contract
{
    /// <summary>
    /// Aspect: traces the call, its arguments and its result (ITraceLogCallDecorator)
    /// </summary>
    public class TraceLogCall : AspectAttribute
    {
        public TraceLogCall()
        {
            Decorators = new[] { typeof(ITraceLogCallDecorator) };
        }

        public TraceLogCall(DecoratorTypes decoratorType) : this()
        {
            DecoratorType = decoratorType;
        }

        /// <summary>
        /// What the trace holds: the arguments, or the arguments and the return value
        /// </summary>
        public DecoratorTypes DecoratorType { get; }
    }
}
