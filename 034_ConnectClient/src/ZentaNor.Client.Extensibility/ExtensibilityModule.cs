/*
 * Builds the dependency-injection registrations for the client's extensibility layer on Simple
 * Injector: singleton helpers and adapters, interface-to-class pairs for the numbered proxy and
 * impl types, and plain self-registrations for dialog and service classes. The constructor
 * captures a WPF Dispatcher and the injection container. GetRegistrations hands both to lambdas
 * that run later, when the container creates the matching instance, not when the list is built.
 * Those lambdas tag three adapters with a decorator area, give the dialog factory its dispatcher,
 * and assemble the AuthorizationContext2 and AuthorizationContext3 chains by resolving inner
 * objects from the container.
 */
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Client.Common.AfterSaveCommands;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Presentation;
using ZentaNor.IoC.Interfaces;
using ZentaNor.IoC.SimpleInjector;
using SimpleInjector;
using System.Collections.Generic;
using System.Windows.Threading;
using ZentaNor.Client.Common.Contracts.Interfaces.DisabledAddinsTracking;
using ZentaNor.Client.BusinessLogic;
using ZentaNor.Client.BusinessLogic.DisabledAddinsTracking;
using ZentaNor.Client.COM;
using ZentaNor.Client.COM.Infrastructure;
using ZentaNor.Client.Extensibility.Helpers;
using ZentaNor.Client.Presentation.Helpers;
using ZentaNor.Client.Presentation.ViewModels;
using ZentaNor.Decorators;
using ZentaNor.Decorators.Contract;

namespace ZentaNor.Client.Extensibility
{
    /// <summary>
    /// Declared without an access modifier, so it is internal to its assembly. Its only job is to
    /// supply the registration list; every entry is built through the registration factory handed
    /// to the base class.
    /// </summary>
    class ExtensibilityModule : BaseSimpleInjectorModule
    {
        /// <summary>
        /// WPF dispatcher supplied by the caller. It is registered as a singleton instance so other
        /// types can take it as a dependency, and it is also pushed into ExtensibilityDialogFactory
        /// through an initializer.
        /// </summary>
        private readonly Dispatcher dispatcher;
        /// <summary>
        /// Kept for lookups that happen at resolution time. CommandExecutorHelper receives it when
        /// the list is built, and the creator and initializer lambdas call Resolve on it later, so
        /// they only work once the types they ask for can be resolved from it.
        /// </summary>
        private readonly IInjectionContainer container;

        /// <summary>
        /// Only stores its arguments; nothing is registered until GetRegistrations is called.
        /// </summary>
        public ExtensibilityModule(ISimpleInjectorRegistrationFactory registrationsFactory, Dispatcher dispatcher, IInjectionContainer container) : base(registrationsFactory)
        {
            this.container = container;
            this.dispatcher = dispatcher;
        }

        /// <summary>
        /// Builds a new list on each call, so a second call yields a second CommandExecutorHelper
        /// and a new set of lambdas rather than sharing the first ones. Entries given
        /// Lifestyle.Singleton get one instance per container; entries without a lifestyle take
        /// whatever default the registration factory applies.
        /// </summary>
        public override ICollection<IRegistration> GetRegistrations()
        {
            // The list mixes type registrations, two pre-built instances (CommandExecutorHelper
            // carrying ApiCommandMapping.Mapping, and the dispatcher), initializers and instance
            // creators. ExtensibilityDialogFactory appears under two interfaces,
            // IExtensibilityDialogFactory and IDialogFactory, each as its own singleton
            // registration.
            return new List<IRegistration>
            {
                RegistrationsFactory.TypeRegistration<AsyncEventHelper>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IExtensibilityEventStream, ExtensibilityEventStream>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<OpenDialogHelper>(),
                RegistrationsFactory.TypeRegistration<IEchoingServiceAdapter, EchoingServiceAdapter>(Lifestyle.Singleton),
                RegistrationsFactory.InitializerRegistration<IEchoingServiceAdapter>(adapter =>
                {
                    // Runs when the container creates the adapter, which for this singleton
                    // normally happens once. The two adapter initializers below apply the same
                    // DecoratorArea.Extensibility value, so all three adapters report the same
                    // area.
                    adapter.DecoratorArea = DecoratorArea.Extensibility;
                }),
                RegistrationsFactory.TypeRegistration<INdFileExplorerAdapter, NdFileExplorerAdapter>(Lifestyle.Singleton),
                RegistrationsFactory.InitializerRegistration<INdFileExplorerAdapter>(adapter =>
                {
                    // Same tagging for the file explorer adapter, set as a property after
                    // construction rather than through its constructor.
                    adapter.DecoratorArea = DecoratorArea.Extensibility;
                }),
                RegistrationsFactory.TypeRegistration<ICabinetManagementAdapter, CabinetManagementAdapter>(Lifestyle.Singleton),
                RegistrationsFactory.InitializerRegistration<ICabinetManagementAdapter>(adapter =>
                {
                    // Completes the set of three tagged adapters; an adapter added without such an
                    // initializer keeps whatever DecoratorArea value it starts with.
                    adapter.DecoratorArea = DecoratorArea.Extensibility;
                }),
                RegistrationsFactory.TypeRegistration<IMessageBoxHelper, MessageBoxHelper>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IMessageProvider, ExtensibilityMessageProvider>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IExceptionLogger, ExtensibilityExceptionLogger>(Lifestyle.Singleton),
                RegistrationsFactory.InstanceRegistration(
                    new CommandExecutorHelper(container)
                    {
                        CommandMapping = ApiCommandMapping.Mapping
                    }, Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IAuthenticationAdapter, EchoingAuthenticationAdapter>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IAuthorizationContextProxy, AuthorizationContextProxy>(),
                RegistrationsFactory.TypeRegistration<IAuthorizationContext2Proxy, AuthorizationContext2Proxy>(),
                RegistrationsFactory.TypeRegistration<IAuthorizationContext3Proxy, AuthorizationContext3Proxy>(),
                RegistrationsFactory.TypeRegistration<IExtensibilityProvider, ExtensibilityProvider>(),
                RegistrationsFactory.TypeRegistration<IExtensibilityServiceProxy2, ExtensibilityServiceProxy2>(),
                RegistrationsFactory.TypeRegistration<IExtensibilityServiceProxy3, ExtensibilityServiceProxy3>(),
                RegistrationsFactory.TypeRegistration<IExtensibilityServiceProxy4, ExtensibilityServiceProxy4>(),
                RegistrationsFactory.TypeRegistration<IExtensibilityServiceProxy5, ExtensibilityServiceProxy5>(),
                RegistrationsFactory.TypeRegistration<IExtensibilityServiceProxy6, ExtensibilityServiceProxy6>(),
                RegistrationsFactory.TypeRegistration<IDocumentOpenDialogProxy, DocumentOpenDialogProxy>(),
                RegistrationsFactory.TypeRegistration<IDocumentOpenDialogProxy2, DocumentOpenDialogProxy2>(),
                RegistrationsFactory.TypeRegistration<IDocumentSaveDialogProxy, DocumentSaveDialogProxy>(),
                RegistrationsFactory.TypeRegistration<IDocumentSaveDialogProxy2, DocumentSaveDialogProxy2>(),
                RegistrationsFactory.TypeRegistration<IDocumentSaveDialogProxy3, DocumentSaveDialogProxy3>(),
                RegistrationsFactory.TypeRegistration<IContainersDialogProxy, ContainersDialogProxy>(),
                RegistrationsFactory.TypeRegistration<IEditProfileDialogProxy, EditProfileDialogProxy>(),
                RegistrationsFactory.TypeRegistration<IProfileAttributesDialogProxy, ProfileAttributesDialogProxy>(),
                RegistrationsFactory.TypeRegistration<IDocumentBackupDialogProxy, DocumentBackupDialogProxy>(),
                RegistrationsFactory.TypeRegistration<IDocumentOpenDialogWithAttachmentsProxy, DocumentOpenDialogWithAttachmentsProxy>(),
                RegistrationsFactory.TypeRegistration<IContainersDialogProxy2, ContainersDialogProxy2>(),
                RegistrationsFactory.TypeRegistration<IDocumentOperationsProxy, DocumentOperationsProxy>(),
                RegistrationsFactory.TypeRegistration<ISaveAttachmentDialogProxy, SaveAttachmentDialogProxy>(),
                RegistrationsFactory.TypeRegistration<IContainersDialogProxy3, ContainersDialogProxy3>(),
                RegistrationsFactory.TypeRegistration<IDocumentAttachmentOperationsProxy, DocumentAttachmentOperationsProxy>(),
                RegistrationsFactory.TypeRegistration<IDataLossPreventionProxy, DataLossPreventionProxy>(),
                RegistrationsFactory.TypeRegistration<IDataLossPreventionImpl, DataLossPreventionImpl>(),
                RegistrationsFactory.TypeRegistration<IExtensibilityServiceImpl, ExtensibilityServiceImpl>(),
                RegistrationsFactory.TypeRegistration<IExtensibilityServiceImpl2, ExtensibilityServiceImpl2>(),
                RegistrationsFactory.TypeRegistration<IExtensibilityServiceImpl3, ExtensibilityServiceImpl3>(),
                RegistrationsFactory.TypeRegistration<IExtensibilityServiceImpl4, ExtensibilityServiceImpl4>(),
                RegistrationsFactory.TypeRegistration<IExtensibilityServiceImpl5, ExtensibilityServiceImpl5>(),
                RegistrationsFactory.TypeRegistration<IExtensibilityServiceImpl6, ExtensibilityServiceImpl6>(),
                RegistrationsFactory.TypeRegistration<IAuthorizationContext2Impl, AuthorizationContext2Impl>(),
                RegistrationsFactory.TypeRegistration<IAuthorizationContext3Impl, AuthorizationContext3Impl>(),
                RegistrationsFactory.TypeRegistration<IDocumentOpenDialogImpl, DocumentOpenDialogImpl>(),
                RegistrationsFactory.TypeRegistration<IDocumentOpenDialogImpl2, DocumentOpenDialogImpl2>(),
                RegistrationsFactory.TypeRegistration<IDocumentSaveDialogImpl, DocumentSaveDialogImpl>(),
                RegistrationsFactory.TypeRegistration<IDocumentSaveDialogImpl2, DocumentSaveDialogImpl2>(),
                RegistrationsFactory.TypeRegistration<IDocumentSaveDialogImpl3, DocumentSaveDialogImpl3>(),
                RegistrationsFactory.TypeRegistration<IContainersDialogImpl, ContainersDialogImpl>(),
                RegistrationsFactory.TypeRegistration<IEditProfileDialogImpl, EditProfileDialogImpl>(),
                RegistrationsFactory.TypeRegistration<IProfileAttributesDialogImpl, ProfileAttributesDialogImpl>(),
                RegistrationsFactory.TypeRegistration<IDocumentBackupDialogImpl, DocumentBackupDialogImpl>(),
                RegistrationsFactory.InstanceRegistration(dispatcher, Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IExtensibilityDialogFactory, ExtensibilityDialogFactory>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IDialogFactory, ExtensibilityDialogFactory>(Lifestyle.Singleton),
                RegistrationsFactory.InitializerRegistration<ExtensibilityDialogFactory>(factory =>
                {
                    // Keyed on the concrete ExtensibilityDialogFactory rather than on either
                    // interface it is registered under. It sets the same dispatcher the
                    // constructor captured, as a property after construction.
                    factory.Dispatcher = dispatcher;
                }),
                RegistrationsFactory.TypeRegistration<IInternetConnectionAdapter, InternetConnectionAdapter>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IAddinActivationAdapter, AddinActivationAdapter>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IDisabledAddinsRegistryWrapper, DisabledAddinsRegistryWrapper>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IDocumentOpenDialogWithAttachmentsImpl, DocumentOpenDialogWithAttachmentsImpl>(),
                RegistrationsFactory.TypeRegistration<IContainersDialogImpl2, ContainersDialogImpl2>(),
                RegistrationsFactory.TypeRegistration<IDocumentOperationsImpl, DocumentOperationsImpl>(),
                RegistrationsFactory.TypeRegistration<ISaveAttachmentDialogImpl, SaveAttachmentDialogImpl>(),
                RegistrationsFactory.TypeRegistration<IContainersDialogImpl3, ContainersDialogImpl3>(),
                RegistrationsFactory.TypeRegistration<IDocumentAttachmentOperationsImpl, DocumentAttachmentOperationsImpl>(),
                RegistrationsFactory.TypeRegistration<IDocumentOperations2Proxy, DocumentOperationsProxy2>(),
                RegistrationsFactory.TypeRegistration<IDocumentOperations2Impl, DocumentOperationsImpl2>(),
                RegistrationsFactory.TypeRegistration<IDocumentSaveDialogWithSubVersioningProxy, DocumentSaveDialogWithSubVersioningProxy>(),
                RegistrationsFactory.TypeRegistration<IDocumentSaveDialogWithSubVersioningImpl, DocumentSaveDialogWithSubVersioningImpl>(),
                RegistrationsFactory.TypeRegistration<IUploadDocumentDialogImpl, UploadDocumentDialogImpl>(),
                RegistrationsFactory.TypeRegistration<IUploadDocumentDialogProxy, UploadDocumentDialogProxy>(),
                RegistrationsFactory.TypeRegistration<ISearchNodeHelper, SearchNodeHelper>(),
                RegistrationsFactory.TypeRegistration<IAuthorizationContextImpl, AuthorizationContextImpl>(),
                RegistrationsFactory.InstanceCreatorRegistration<AuthorizationContext2Impl>(() =>
                {
                    // Resolves the concrete AuthorizationContext2Proxy class, not
                    // IAuthorizationContext2Proxy, at the moment an AuthorizationContext2Impl is
                    // requested.
                    var authorizationContextProxy = container.Resolve<AuthorizationContext2Proxy>();

                    // The one proxy object fills both constructor parameters, so both dependencies
                    // of the impl are the same instance. This creator is registered for the
                    // concrete AuthorizationContext2Impl; the IAuthorizationContext2Impl mapping
                    // above is a separate entry.
                    return new AuthorizationContext2Impl(authorizationContextProxy, authorizationContextProxy);
                }),
                RegistrationsFactory.InstanceCreatorRegistration<AuthorizationContext3Impl>(() =>
                {
                    // Same pattern as the version-2 creator, resolving the concrete
                    // AuthorizationContext3Proxy.
                    var authorizationContextProxy = container.Resolve<AuthorizationContext3Proxy>();

                    // All three constructor parameters receive the one proxy instance. Because
                    // this lambda builds the object itself, a change to the
                    // AuthorizationContext3Impl constructor must be matched here by hand.
                    return new AuthorizationContext3Impl(authorizationContextProxy, authorizationContextProxy, authorizationContextProxy);
                }),
                RegistrationsFactory.TypeRegistration<EchoingDataService>(),
                RegistrationsFactory.TypeRegistration<RenviDexService>(),
                RegistrationsFactory.TypeRegistration<ExtensibilityService>(),
                RegistrationsFactory.TypeRegistration<ExtensibilityService2>(),
                RegistrationsFactory.TypeRegistration<ExtensibilityService3>(),
                RegistrationsFactory.TypeRegistration<AuthorizationContext>(),
                RegistrationsFactory.TypeRegistration<ExtensibilityInformation>(),
                RegistrationsFactory.TypeRegistration<DocumentOpenDialog>(),
                RegistrationsFactory.TypeRegistration<DocumentSaveDialog>(),
                RegistrationsFactory.TypeRegistration<ContainersDialog>(),
                RegistrationsFactory.TypeRegistration<EditProfileDialog>(),
                RegistrationsFactory.TypeRegistration<ProfileAttributesDialog>(),
                RegistrationsFactory.TypeRegistration<DocumentOpenDialog2>(),
                RegistrationsFactory.TypeRegistration<DocumentSaveDialog2>(),
                RegistrationsFactory.TypeRegistration<DocumentBackupDialog>(),
                RegistrationsFactory.TypeRegistration<AuthorizationContextData>(),
                RegistrationsFactory.TypeRegistration<DocumentOpenDialogWithAttachments>(),
                RegistrationsFactory.TypeRegistration<ContainersDialog2>(),
                RegistrationsFactory.TypeRegistration<DocumentOperations>(),
                RegistrationsFactory.TypeRegistration<SaveAttachmentDialog>(),
                RegistrationsFactory.TypeRegistration<ContainersDialog3>(),
                RegistrationsFactory.TypeRegistration<DocumentAttachmentOperations>(),
                RegistrationsFactory.TypeRegistration<DocumentOperations2>(),
                RegistrationsFactory.TypeRegistration<DocumentSaveDialog3>(),
                RegistrationsFactory.TypeRegistration<DataLossPrevention>(),
                
                RegistrationsFactory.InstanceCreatorRegistration<AuthorizationContext2>(() =>
                {
                    // Resolves the concrete impl, which comes from the AuthorizationContext2Impl
                    // creator above, so one AuthorizationContext2 request builds the proxy, then
                    // the impl, then this object.
                    var impl = container.Resolve<AuthorizationContext2Impl>();

                    // Passes the same impl twice, mirroring how the impl itself received its
                    // proxy.
                    return new AuthorizationContext2(impl, impl);
                }),
                RegistrationsFactory.InstanceCreatorRegistration<AuthorizationContext3>(() =>
                {
                    // Builds AuthorizationContext3 from the impl returned by the
                    // AuthorizationContext3Impl creator above.
                    var impl = container.Resolve<AuthorizationContext3Impl>();

                    // The impl fills all three parameters. Of the entries after this one, the
                    // decorator initializer casts to the concrete
                    // ExtensibilityOperationUnauthenticatedDecorator, so every instance passing
                    // through it must be that class. The MetadataPersistenceManager singleton has
                    // MarkVersionAsOfficialOnUpload set to false when it is created.
                    return new AuthorizationContext3(impl, impl, impl);
                }),
                RegistrationsFactory.TypeRegistration<IValidateProfileProxy, ValidateProfileProxy>(),
                RegistrationsFactory.TypeRegistration<IValidateProfileImpl, ValidateProfileImpl>(),
                RegistrationsFactory.TypeRegistration<ValidateProfile>(),
                RegistrationsFactory.TypeRegistration<IEditProfileDialogProxy2, EditProfileDialogProxy2>(),
                RegistrationsFactory.TypeRegistration<IEditProfileDialogImpl2, BusinessLogic.ComImplementations.EditProfileDialogImpl2>(),
                RegistrationsFactory.TypeRegistration<EditProfileDialog2>(),
                RegistrationsFactory.TypeRegistration<IDocumentDeletedShellDialogProxy, DocumentDeletedShellDialogProxy>(),
                RegistrationsFactory.TypeRegistration<IDocumentDeletedShellDialogImpl, DocumentDeletedShellDialogImpl>(),
                RegistrationsFactory.TypeRegistration<DocumentDeletedShellDialog>(),
                RegistrationsFactory.TypeRegistration<IContainersDialogProxy4, ContainersDialogProxy4>(),
                RegistrationsFactory.TypeRegistration<IContainersDialogImpl4, ContainersDialogImpl4>(),
                RegistrationsFactory.TypeRegistration<ContainersDialog4>(),
                RegistrationsFactory.TypeRegistration<IContainersDialogProxy5, ContainersDialogProxy5>(),
                RegistrationsFactory.TypeRegistration<IContainersDialogImpl5, ContainersDialogImpl5>(),
                RegistrationsFactory.TypeRegistration<ContainersDialog5>(),
                RegistrationsFactory.InitializerRegistration<IExtensibilityOperationUnauthenticatedDecorator>(instance => 
                    ((ExtensibilityOperationUnauthenticatedDecorator) instance).ExtensibilityEventsStream = container.Resolve<IExtensibilityEventStream>()),
                RegistrationsFactory.TypeRegistration<IContainersDialogProxy6, ContainersDialogProxy6>(),
                RegistrationsFactory.TypeRegistration<IContainersDialogImpl6, ContainersDialogImpl6>(),
                RegistrationsFactory.TypeRegistration<ContainersDialog6>(),
                RegistrationsFactory.TypeRegistration<ISplunkLoggingProxy, SplunkLoggingProxy>(),
                RegistrationsFactory.TypeRegistration<ISplunkLoggingImpl, SplunkLoggingImpl>(),
                RegistrationsFactory.TypeRegistration<SplunkLogging>(),
                RegistrationsFactory.TypeRegistration<IDocumentsImportProxy, DocumentsImportProxy>(),
                RegistrationsFactory.TypeRegistration<IDocumentsImportImpl, BusinessLogic.ComImplementations.DocumentsImportImpl>(),
                RegistrationsFactory.TypeRegistration<DocumentsImport>(),
                RegistrationsFactory.TypeRegistration<MetadataPersistenceManager>(Lifestyle.Singleton),
                RegistrationsFactory.InitializerRegistration<MetadataPersistenceManager>(
                    instance => instance.MarkVersionAsOfficialOnUpload = false),

                RegistrationsFactory.TypeRegistration<ViewModelFactory>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IConnectionModeChangedImpl, ConnectionModeChangedImpl>(),
            };
        }
    }
}
