/*
 * Builds the injection setup for the extensibility side from two modules: the extensibility
 * module, which gets the WPF dispatcher and the container itself, and the item content module that
 * the echoing client builder also adds.
 */
using ZentaNor.Client.Extensibility;
using ZentaNor.Client.Presentation;
using ZentaNor.IoC.Interfaces;
using ZentaNor.IoC.SimpleInjector;
using System.Windows.Threading;

namespace ZentaNor.Client.ContainerBuilders
{
    public class ExtensibilityContainerBuilder : InjectionContainerBuilderBase
    {
        public ExtensibilityContainerBuilder(
            IInjectionContainer injectionContainer,
            ISimpleInjectorRegistrationFactory simpleInjectorRegistrationsFactory,
            Dispatcher dispatcher,
            IRegistrationsComparer registrationsComparer)
            : base(injectionContainer, registrationsComparer)
        {
            Modules.Add(new ExtensibilityModule(simpleInjectorRegistrationsFactory, dispatcher, injectionContainer));
            Modules.Add(new ItemContentModule(simpleInjectorRegistrationsFactory));
        }
    }
}
