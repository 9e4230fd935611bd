using DecoratorAddin.Decorators;

namespace ZentaNor.Decorators.Contract
{
    /// <summary>
    /// Publishes the analytics (Splunk) events of an authentication call
    /// </summary>
    public interface ILogAnalyticsInfoDecorator : IMethodExitDecorator
    {
    }
}
