using DecoratorAddin.Decorators;

namespace ZentaNor.Decorators.Contract
{
    /// <summary>
    /// Clears a recent location which the server no longer knows
    /// </summary>
    public interface IClearRecentLocationsOnServerErrorDecorator : IMethodExitWithReturnValueDecorator
    {
    }
}
