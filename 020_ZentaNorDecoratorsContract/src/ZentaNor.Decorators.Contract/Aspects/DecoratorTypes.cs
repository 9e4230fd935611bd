/*
 * Modes for TraceLogCall.DecoratorType; a TraceLogCall built without one keeps 0,
 * LogWithBothParametersAndReturnValue.
 */
namespace ZentaNor.Decorators.Contract
{
    public enum DecoratorTypes
    {
        LogWithBothParametersAndReturnValue = 0,

        LogParameters = 1
    }
}
