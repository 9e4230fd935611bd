/*
 * Builds the dependency container for the Excel add-in by taking the shared builder's setup and
 * adding one Excel-specific module to its Modules collection.
 */
using ZentaNor.Client.AddIn;
using ZentaNor.Client.AddIn.IoC;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.IoC.Interfaces;
using ZentaNor.IoC.SimpleInjector;
using SimpleInjector;

namespace ZentaNor.Client.ExcelAddIn
{
    public class ExcelAddInContainerBuilder : DocumentAddInContainerBuilderBase
    {
        public ExcelAddInContainerBuilder(
            IInjectionContainer injectionContainer,
            IRegistrationsComparer comparer,
            ISimpleInjectorRegistrationFactory simpleInjectorRegistrationsFactory,
            IOfficeApplication officeApplication,
            IWindowHandleProvider windowHandleProvider,
            IDialogFactory dialogFactory) : base(
            injectionContainer,
            comparer,
            simpleInjectorRegistrationsFactory,
            officeApplication,
            windowHandleProvider,
            dialogFactory)
        {
            // The module gets the same registration factory that the base received, so its
            // registrations are created the same way as the shared ones.
            Modules.Add(new ExcelAddInModule(simpleInjectorRegistrationsFactory));
        }
    }
}
