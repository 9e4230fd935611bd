using DecoratorAddin.Attributes;

namespace ZentaNor.Decorators.Contract
{
    /// <summary>
    /// Aspect written [RestartHostDecorator]: restarts the echoing host and retries the call (IRestartHostDecorator)
    /// </summary>
    public class RestartHostDecoratorAttribute : AspectAttribute
    {
        public RestartHostDecoratorAttribute()
        {
            Decorators = new[] { typeof(IRestartHostDecorator) };
        }
    }
}
