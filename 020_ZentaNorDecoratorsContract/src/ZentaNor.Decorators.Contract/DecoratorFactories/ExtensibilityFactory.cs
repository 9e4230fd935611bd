/*
 * Mirrors DefaultFactory but resolves from ExtensibilityContainer, which must be set separately
 * from Current.
 */
namespace ZentaNor.Decorators.Contract.DecoratorFactories
{
    public static class ExtensibilityFactory
    {
        public static T GetDecorator<T>() where T : class
        {
            var injectionContainer = DecoratorsInjectionContainer.ExtensibilityContainer;
            return injectionContainer.Resolve<T>();
        }
    }
}
