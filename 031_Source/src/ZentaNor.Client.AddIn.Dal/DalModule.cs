/*
 * Builds the registrations this module hands to the SimpleInjector container. These are a
 * RestartHostSettings instance, the call decorators, a trace argument converter and the
 * data-access adapters. Each type registration maps an interface to one implementation with the
 * singleton lifestyle, so everything resolving that interface from the container shares one
 * instance.
 */
namespace ZentaNor.Client.AddIn.Dal
{
    using System.Collections.Generic;

    using ZentaNor.Client.Common.Contracts.Interfaces;
    using ZentaNor.Decorators;
    using ZentaNor.Decorators.Contract;
    using ZentaNor.Decorators.DecoratorSettings;
    using ZentaNor.Decorators.MethodArgumentTransformation;
    using ZentaNor.IoC.Interfaces;
    using ZentaNor.IoC.SimpleInjector;

    using global::SimpleInjector;

    public class DalModule : BaseSimpleInjectorModule
    {
        /// <summary>
        /// This value becomes RestartHostSettings.RetryCount. The two delay constants below fill
        /// MinimumDelay (250) and MaximumDelay (5000).
        /// </summary>
        private const int SERVICE_RETRY_COUNT = 12;

        private const int WAIT_FORSERVICE_MINIMUM_DELAY = 250;

        /// <summary>
        /// Keep this value above WAIT_FORSERVICE_MINIMUM_DELAY, because the two become the
        /// settings' lower and upper delay bounds.
        /// </summary>
        private const int WAIT_FORSERVICE_MAXIMUM_DELAY = 5000;

        public DalModule(ISimpleInjectorRegistrationFactory registrationsFactory)
            : base(registrationsFactory)
        {
        }

        /// <summary>
        /// The trace argument converter is registered through a factory delegate. It receives four
        /// conversion chain handlers in this order: simple, collection, database entity, complex.
        /// It also receives an IExceptionLogger taken from the container when the converter is
        /// first resolved. IExceptionLogger is not in this list, so it has to be registered in the
        /// same container, or GetInstance fails at that point.
        /// </summary>
        public override ICollection<IRegistration> GetRegistrations()
        {
            // The settings object is created once, when this list is built, and registered as an
            // instance, so every resolution returns that same object.
            return new List<IRegistration>
                   {
                       RegistrationsFactory.InstanceRegistration(new RestartHostSettings { RetryCount = SERVICE_RETRY_COUNT, MaximumDelay = WAIT_FORSERVICE_MAXIMUM_DELAY, MinimumDelay = WAIT_FORSERVICE_MINIMUM_DELAY }, null),

                       // add service adapter instance
                       RegistrationsFactory.TypeRegistration<IOfflineModeAdapter, OfflineModeAdapter>(Lifestyle.Singleton),
                       RegistrationsFactory.TypeRegistration<IPlatformConnectionStateProvider, PlatformConnectionStateProvider>(Lifestyle.Singleton),
                       RegistrationsFactory.TypeRegistration<ITraceLogCallDecorator, TraceLogCallDecorator>(Lifestyle.Singleton),
                       RegistrationsFactory.TypeRegistration<INdLogger, NdLogger>(Lifestyle.Singleton),
                       // the trace decorator's argument converter, with its own conversion chain
                       RegistrationsFactory.CustomRegistration(container => container.RegisterSingleton<ITraceMethodArgumentConverter>(() => new TraceMethodArgumentConverter(
                           new SimpleMethodArgumentConversionChainHandler(), new CollectionMethodArgumentConversionChainHandler(),
                           new DataBaseEntityMethodArgumentConversionChainHandler(), new ComplexMethodArgumentConversionChainHandler(), container.GetInstance<IExceptionLogger>()))),
                       RegistrationsFactory.TypeRegistration<IOperationConnectionIssueDecorator, OperationConnectionIssueDecorator>(Lifestyle.Singleton),
                       RegistrationsFactory.TypeRegistration<IRestartHostDecorator, RestartHostDecorator>(Lifestyle.Singleton),
                       RegistrationsFactory.TypeRegistration<IOperationUnauthenticatedDecorator, OperationUnauthenticatedDecorator>(Lifestyle.Singleton),
                       RegistrationsFactory.TypeRegistration<IAuthenticationAdapter, AuthenticationAdapter>(Lifestyle.Singleton),
                       RegistrationsFactory.TypeRegistration<ICabinetManagementAdapter, CabinetManagementAdapter>(Lifestyle.Singleton),
                       RegistrationsFactory.TypeRegistration<IEchoingServiceAdapter, EchoingServiceAdapter>(Lifestyle.Singleton),
                       RegistrationsFactory.TypeRegistration<INdFileExplorerAdapter, NdFileExplorerAdapter>(Lifestyle.Singleton),
                       RegistrationsFactory.TypeRegistration<INotificationAdapter, NotificationAdapter>(Lifestyle.Singleton),
                       RegistrationsFactory.TypeRegistration<INotifyUploadFailedAdapter, NotifyUploadFailedAdapter>(Lifestyle.Singleton),
                       RegistrationsFactory.TypeRegistration<ISplunkEventsPublisher, SplunkEventsPublisher>(Lifestyle.Singleton),
                       RegistrationsFactory.TypeRegistration<IDlpRuleChecker, DlpRuleChecker>(Lifestyle.Singleton),
                       RegistrationsFactory.TypeRegistration<ICabinetTreeStateAdapter, CabinetTreeStateAdapter>(Lifestyle.Singleton),
                       RegistrationsFactory.TypeRegistration<ISaveAsDialogVisualSettings, SaveAsDialogVisualSettings>(Lifestyle.Singleton),
                       RegistrationsFactory.TypeRegistration<IEmailsCreator, EmailsCreator>(Lifestyle.Singleton)
                   };
        }
    }
}
