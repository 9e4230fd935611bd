/*
 * Extends the shared add-in container builder by adding two modules to its Modules collection
 * during construction, so document add-in containers built from it get browser and item-content
 * registrations on top of the base builder's setup.
 */
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Presentation;
using ZentaNor.IoC.Interfaces;
using ZentaNor.IoC.SimpleInjector;

namespace ZentaNor.Client.AddIn.IoC
{
    /// <summary>
    /// Base container builder for all add in DI containers.
    /// </summary>
    public class DocumentAddInContainerBuilderBase : AddInContainerBuilderBase
    {
        /// <summary>
        /// All arguments except dialogFactory go straight to the base constructor; dialogFactory is
        /// used only by the browser module.
        /// </summary>
        public DocumentAddInContainerBuilderBase(IInjectionContainer injectionContainer,
            IRegistrationsComparer comparer,
            ISimpleInjectorRegistrationFactory simpleInjectorRegistrationsFactory,
            IOfficeApplication officeApplication,
            IWindowHandleProvider windowHandleProvider,
            IDialogFactory dialogFactory) : base(injectionContainer, comparer, simpleInjectorRegistrationsFactory, officeApplication, windowHandleProvider)
        {
            // MessageBoxHelper is handed over as a Type, not an instance.
            Modules.Add(new NdBrowserModule(simpleInjectorRegistrationsFactory, dialogFactory, typeof(MessageBoxHelper)));
            Modules.Add(new ItemContentModule(simpleInjectorRegistrationsFactory));
        }
    }
}
