// Woven callers write DecoratorFactories.DefaultFactory beside "using ZentaNor.Decorators.Contract;".
global using DecoratorFactories = ZentaNor.Decorators.Contract.DecoratorFactories;

namespace ZentaNor.Decorators.Contract.DecoratorFactories
{
    public static class DefaultFactory
    {
        public static T GetDecorator<T>() where T : class
        {
            // Current is read on every call, so reassigning it redirects later resolves; while it
            // is unset, the Resolve call throws NullReferenceException.
            var injectionContainer = DecoratorsInjectionContainer.Current;
            return injectionContainer.Resolve<T>();
        }
    }
}
