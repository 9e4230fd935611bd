/*
 * Sets up the Outlook add-in's dependency container by passing the shared services to the base
 * builder and then appending three modules to its Modules collection. The browser module also
 * receives the dialog factory and the OutlookMessageBoxHelper type, while the item content and
 * Outlook add-in modules receive only the registration factory.
 */
using ZentaNor.Client.AddIn;
using ZentaNor.Client.AddIn.IoC;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Presentation;
using ZentaNor.IoC.Interfaces;
using ZentaNor.IoC.SimpleInjector;

namespace ZentaNor.Client.OutlookAddIn
{
    public class OutlookAddInContainerBuilder : AddInContainerBuilderBase
    {
        public OutlookAddInContainerBuilder(
            IInjectionContainer injectionContainer,
            IRegistrationsComparer comparer,
            ISimpleInjectorRegistrationFactory simpleInjectorRegistrationsFactory,
            IOfficeApplication officeApplication,
            IWindowHandleProvider windowHandleProvider,
            IDialogFactory dialogFactory) : base(injectionContainer, comparer, simpleInjectorRegistrationsFactory,  officeApplication, windowHandleProvider)
        {
            Modules.Add(new NdBrowserModule(simpleInjectorRegistrationsFactory, dialogFactory, typeof(OutlookMessageBoxHelper)));
            Modules.Add(new ItemContentModule(simpleInjectorRegistrationsFactory));
            Modules.Add(new OutlookAddInModule(simpleInjectorRegistrationsFactory));
        }
    }
}
