using DecoratorAddin.Decorators;

namespace ZentaNor.Decorators.Contract
{
    /// <summary>
    /// Serves the methods marked with SettingsCacheMethod from the settings cache
    /// </summary>
    public interface ISettingsCacheDecorator : ISkipExecutionDecorator, IUpdateReturnValueDecorator, IExceptionHandlerDecorator
    {
    }
}
