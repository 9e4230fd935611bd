using ZentaNor.Client.AddIn.Dal;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.IoCModules;
using ZentaNor.IoC.Interfaces;
using ZentaNor.IoC.SimpleInjector;
using ZentaNor.Logger.NLogImplementation.SimpleInjector;

namespace ZentaNor.Client.AddIn.IoC
{
    /// <summary>
    /// Base container builder of every add-in (the Office applications and Outlook): the infrastructure, the logging, the
    /// data access to the client and the add-in's own registrations of its Office application.
    /// </summary>
    public class AddInContainerBuilderBase : InjectionContainerBuilderBase
    {
        public AddInContainerBuilderBase(IInjectionContainer injectionContainer,
            IRegistrationsComparer comparer,
            ISimpleInjectorRegistrationFactory simpleInjectorRegistrationsFactory,
            IOfficeApplication officeApplication,
            IWindowHandleProvider windowHandleProvider) : base(injectionContainer, comparer)
        {
            Modules.Add(new InfrastructureModule(simpleInjectorRegistrationsFactory));
            Modules.Add(new LoggingModule(simpleInjectorRegistrationsFactory));
            Modules.Add(new DalModule(simpleInjectorRegistrationsFactory));
            Modules.Add(new DocumentAddInModule(simpleInjectorRegistrationsFactory, officeApplication, injectionContainer, windowHandleProvider));
        }
    }
}
