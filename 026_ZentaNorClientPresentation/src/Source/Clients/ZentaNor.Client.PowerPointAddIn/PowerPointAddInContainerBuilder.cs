/*
 * Builds the injection container for the PowerPoint add-in: the base builder receives the shared
 * infrastructure, and this subclass contributes its own registration module.
 */
using ZentaNor.Client.AddIn;
using ZentaNor.Client.AddIn.IoC;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.IoC.Interfaces;
using ZentaNor.IoC.SimpleInjector;

namespace ZentaNor.Client.PowerPointAddIn;

public class PowerPointAddInContainerBuilder : DocumentAddInContainerBuilderBase
{
    public PowerPointAddInContainerBuilder(
        IInjectionContainer injectionContainer,
        IRegistrationsComparer comparer,
        ISimpleInjectorRegistrationFactory simpleInjectorRegistrationsFactory,
        IOfficeApplication officeApplication,
        IWindowHandleProvider windowHandleProvider,
        IDialogFactory dialogFactory)
        : base(
            injectionContainer,
            comparer,
            simpleInjectorRegistrationsFactory,
            officeApplication,
            windowHandleProvider,
            dialogFactory)
    {
        // Adds the PowerPoint module to the base builder's module list, giving it the same
        // registration factory the base received.
        Modules.Add(new PowerPointAddInModule(simpleInjectorRegistrationsFactory));
    }
}
