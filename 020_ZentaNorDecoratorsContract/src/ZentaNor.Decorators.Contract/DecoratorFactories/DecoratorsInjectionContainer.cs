/*
 * Two global container slots read by the factories; each must be assigned before its factory
 * resolves.
 */
namespace ZentaNor.Decorators.Contract.DecoratorFactories
{
    using IoC.Interfaces;

    public class DecoratorsInjectionContainer
    {
        public static IInjectionContainer Current { get; set; }
        public static IInjectionContainer ExtensibilityContainer { get; set; }
    }
}
