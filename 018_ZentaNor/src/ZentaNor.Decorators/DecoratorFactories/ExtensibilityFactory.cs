/*
 * Resolves a decorator of type T from the extensibility container instead of the current one.
 */
using ZentaNor.Client.Common.Contracts.Infrastructure;

namespace ZentaNor.Decorators.DecoratorFactories
{
    public static class ExtensibilityFactory
    {
        public static T GetDecorator<T>() where T : class => InjectionContainer.ExtensibilityContainer.Resolve<T>();
    }
}
