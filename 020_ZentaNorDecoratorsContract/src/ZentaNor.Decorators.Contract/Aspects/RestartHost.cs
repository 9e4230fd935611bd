using DecoratorAddin.Attributes;

namespace ZentaNor.Decorators.Contract
{
    /// <summary>
    /// Aspect: restarts the echoing host and retries the call (IRestartHostDecorator)
    /// </summary>
    public class RestartHost : AspectAttribute
    {
        public RestartHost()
        {
            Decorators = new[] { typeof(IRestartHostDecorator) };
        }
    }
}
