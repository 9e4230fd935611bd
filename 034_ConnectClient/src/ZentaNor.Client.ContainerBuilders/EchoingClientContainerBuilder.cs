/*
 * Assembles the dependency injection setup for the echoing client. It adds one module per area to
 * the base builder's Modules list: data access, item content, presentation, REST, settings,
 * infrastructure, client, decorators, logging, document import and upload, email data and others.
 * Each module gets the shared registration factory plus the settings or objects its registrations
 * need. The base class receives the container and the registrations comparer.
 */
using ZentaNor.Client.BusinessLogic;
using ZentaNor.Client.Common;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Dal;
using ZentaNor.Client.IoCModules;
using ZentaNor.Client.Presentation;
using ZentaNor.DocumentUploader.Contracts.Interfaces;
using ZentaNor.IoC.Interfaces;
using ZentaNor.IoC.SimpleInjector;
using ZentaNor.Logger.NLogImplementation.SimpleInjector;
using ReactiveUI;
using ClientModule = ZentaNor.Client.IoCModules.ClientModule;

namespace ZentaNor.Client.ContainerBuilders
{
    public class EchoingClientContainerBuilder : InjectionContainerBuilderBase
    {
        public EchoingClientContainerBuilder(
            IInjectionContainer injectionContainer,
            ISimpleInjectorRegistrationFactory simpleInjectorRegistrationFactory,
            IEchoingSettings echoingSettings,
            IDialogFactory dialogFactory,
            IHostSettings hostSettings,
            HostInfoCollection hosts,
            IReactiveCommand<object> exitCommand,
            INotifyAboutOngoingUploads ongoingUploads,
            IDataBasePasswordSettings dataBasePasswordSettings,
            IDataBaseConnectionSettings dataBaseConnectionSettings,
            int userCacheLifeTime,
            IRegistrationsComparer registrationsComparer,
            IDocumentUploaderConfiguration documentUploaderConfiguration,
            IParallelExecutorConfiguration parallelExecutorConfiguration,
            IParallelExecutorFactoryConfiguration parallelExecutorFactoryConfiguration)
            : base(injectionContainer, registrationsComparer)
        {
            // userCacheLifeTime and the two database settings objects reach only DalModule.
            Modules.Add(new DalModule(simpleInjectorRegistrationFactory, echoingSettings, dataBasePasswordSettings, dataBaseConnectionSettings, userCacheLifeTime));
            Modules.Add(new ItemContentModule(simpleInjectorRegistrationFactory));
            // PresentationModule receives the MessageBoxHelper type itself, not an instance.
            Modules.Add(new PresentationModule(simpleInjectorRegistrationFactory, dialogFactory, typeof(MessageBoxHelper)));
            Modules.Add(new DradaZoModule(simpleInjectorRegistrationFactory, hostSettings, hosts));
            Modules.Add(new RestModule(simpleInjectorRegistrationFactory));
            Modules.Add(new SettingsModule(simpleInjectorRegistrationFactory));
            Modules.Add(new InfrastructureModule(simpleInjectorRegistrationFactory));
            // ClientModule and EmailDataModule are both handed the container itself alongside the
            // registration factory.
            Modules.Add(new ClientModule(simpleInjectorRegistrationFactory, exitCommand, ongoingUploads, injectionContainer));
            Modules.Add(new DecoratorsModule(simpleInjectorRegistrationFactory));
            Modules.Add(new NdClickModule(simpleInjectorRegistrationFactory));
            Modules.Add(new LoggingModule(simpleInjectorRegistrationFactory));
            // injectionContainer must be a SimpleInjectorWrapper; otherwise the as-cast yields
            // null, and reading Container throws NullReferenceException while this builder is
            // being constructed.
            Modules.Add(new DocumentImportModule(simpleInjectorRegistrationFactory, (injectionContainer as SimpleInjectorWrapper).Container));
            // The uploader configuration and both parallel executor configurations are consumed
            // only by DocumentUploaderModule.
            Modules.Add(new DocumentUploaderModule(simpleInjectorRegistrationFactory, documentUploaderConfiguration, parallelExecutorConfiguration,  parallelExecutorFactoryConfiguration));
            Modules.Add(new EmailDataModule(simpleInjectorRegistrationFactory, injectionContainer));
        }
    }
}
