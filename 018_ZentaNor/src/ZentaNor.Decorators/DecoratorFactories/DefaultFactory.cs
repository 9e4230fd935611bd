/*
 * Resolves a decorator of type T from the container in InjectionContainer.Current, which is read
 * again on every call.
 */
using ZentaNor.Client.Common.Contracts.Infrastructure;

namespace ZentaNor.Decorators.DecoratorFactories
{
    public static class DefaultFactory
    {
        public static T GetDecorator<T>() where T : class => ZentaNor.Client.Common.Contracts.Infrastructure.InjectionContainer.Current.Resolve<T>();
    }
}
