/*
 * Builds the list of registrations that fills the client's SimpleInjector container. The list maps
 * service interfaces to implementations for folder cleaning, PDF conversion, uploading, echoing,
 * notification-area view models, document message handlers, email handling and Office integration,
 * and most entries are singletons. Three objects come from outside the container through the
 * constructor: an exit command and an ongoing-uploads notifier that are handed on, and a container
 * that resolves logging settings for ReportProblemViewModel. When one interface has several
 * implementations, the consumer's parameter or property name decides which one it gets. Several
 * entries also set properties on the built instance through initializer lambdas.
 */
using System.Collections.Generic;
using ZentaNor.Checksum;
using ZentaNor.Checksum.Interfaces;
using ZentaNor.Client.BusinessLogic;
using ZentaNor.Client.BusinessLogic.EmailDedupSearch;
using ZentaNor.Client.BusinessLogic.FolderCleaners;
using ZentaNor.Client.BusinessLogic.MsOffice;
using ZentaNor.Client.BusinessLogic.OpenDocuments;
using ZentaNor.Client.BusinessLogic.PdfConversion;
using ZentaNor.Client.BusinessLogic.Uploading;
using ZentaNor.Client.BusinessLogic.DisabledAddinsTracking;
using ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Interfaces.DisabledAddinsTracking;
using ZentaNor.Client.Common.Contracts.Interfaces.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces.PdfConversion;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Common.Contracts.Models.Messages.NotificationArea;
using ZentaNor.Client.Common.Contracts.Models.ObtainDocument;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Common.Properties;
using ZentaNor.Client.Dal.Security;
using ZentaNor.Client.Presentation;
using ZentaNor.Client.Presentation.Interfaces;
using ZentaNor.Client.Presentation.ViewModels;
using ZentaNor.Client.Presentation.ViewModels.ActivityCenter.MessageHandling;
using ZentaNor.Client.Presentation.ViewModels.ActivityCenter;
using ZentaNor.Client.Presentation.ViewModels.Login;
using ZentaNor.Client.Presentation.Windows10Interop;
using ZentaNor.Client.Properties;
using ZentaNor.Contexts;
using ZentaNor.Contexts.Interfaces;
using ZentaNor.DocumentImport.Contracts;
using ZentaNor.DocumentUploader.Contracts;
using ZentaNor.IoC.Interfaces;
using ZentaNor.IoC.SimpleInjector;
using ZentaNor.Rest.Contracts.Models.V2;
using ZentaNor.Rest.Infrastructure;
using ReactiveUI;
using SimpleInjector;
using INotifyAboutOngoingUploads = ZentaNor.Client.Common.Contracts.Interfaces.INotifyAboutOngoingUploads;
using IEmailFolderCleaner = ZentaNor.Client.Common.Interfaces.IEmailFolderCleaner;
using PdfConverter = ZentaNor.Client.BusinessLogic.PdfConversion.PdfConverter;

namespace ZentaNor.Client.IoCModules
{
    /// <summary>
    /// Adds no behaviour beyond the GetRegistrations override, and every entry is made through
    /// RegistrationsFactory. The only state the module keeps is the three constructor arguments,
    /// which lambdas in the list capture and read when they run.
    /// </summary>
    public class ClientModule : BaseSimpleInjectorModule
    {
        /// <summary>
        /// Not created here. The NotificationAreaViewModel initializer assigns it to ExitCommand,
        /// so that view model holds the same command object the caller passed in rather than one
        /// the container builds.
        /// </summary>
        private readonly IReactiveCommand<object> exitCommand;
        /// <summary>
        /// The using alias at the top fixes this type to the Common.Contracts.Interfaces version.
        /// It is registered as a ready-made instance, so every consumer of
        /// INotifyAboutOngoingUploads receives this exact object, and the container does not
        /// construct its own.
        /// </summary>
        private readonly INotifyAboutOngoingUploads ongoingUploads;
        /// <summary>
        /// Read only inside the ReportProblemViewModel initializer, to resolve ILoggingSettings.
        /// The lookup happens each time that lambda runs, not while the list is built, so
        /// ILoggingSettings must be resolvable from this container by then. Inside the
        /// DocumentImportTabViewModel custom registration, the lambda's own parameter is also
        /// called container and hides this field.
        /// </summary>
        private readonly IInjectionContainer container;

        /// <summary>
        /// Only stores its arguments and checks none of them. A null exitCommand reaches
        /// NotificationAreaViewModel.ExitCommand as null. A null container only fails, with a
        /// NullReferenceException, when the ReportProblemViewModel initializer runs.
        /// </summary>
        public ClientModule(ISimpleInjectorRegistrationFactory registrationsFactory, IReactiveCommand<object> exitCommand, INotifyAboutOngoingUploads ongoingUploads, IInjectionContainer container) : base(registrationsFactory)
        {
            // Kept for the NotificationAreaViewModel initializer, which assigns it to the view
            // model's ExitCommand.
            this.exitCommand = exitCommand;
            // Kept so GetRegistrations can register it as an instance.
            this.ongoingUploads = ongoingUploads;
            // Kept for the ReportProblemViewModel initializer's ILoggingSettings lookup.
            this.container = container;
        }

        /// <summary>
        /// Returns a fresh list on each call, and each call also constructs a new Cryptographer for
        /// the SplunkEventsPublisher entry. In the conditional entries, c.Consumer.Target.Name is
        /// the name of the constructor parameter or property being injected, tested with
        /// case-sensitive StartsWith. For example, an IMsOfficeApplicationPdfConverter parameter
        /// named wordPdfConverter matches only the "word" predicate and gets WordPdfConverter. A
        /// parameter named WordPdfConverter or pdfConverter matches none of the four predicates.
        /// Renaming a consumer's parameter can therefore change or break what it receives.
        /// BaseAfterSaveCommand, ReportProblemViewModel and ISplunkApiClient are registered without
        /// an explicit lifestyle.
        /// </summary>
        public override ICollection<IRegistration> GetRegistrations() =>
            new List<IRegistration>
            {
                RegistrationsFactory.TypeRegistration<BaseAfterSaveCommand>(),
                RegistrationsFactory.TypeRegistration<NotifyViewModel>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IVirtualDesctopOperations, VirtualDesctopOperations>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<ReportProblemViewModel>(),
                RegistrationsFactory.InitializerRegistration<ReportProblemViewModel>(instance => instance.LoggingSettings = container.Resolve<ILoggingSettings>()),
                RegistrationsFactory.TypeRegistration<IFolderWithTrackedDocumentsCleaner<DocumentEchoInfo>, EchoFolderCleaner>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IFolderWithTrackedDocumentsCleaner<DocumentAttachmentEchoInfo>, ComparisonsFolderCleaner>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IFolderCleaner, DocumentsBackupFolderCleaner>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IEmailFolderCleaner, EmailAttachmentsFolderCleaner>(Lifestyle.Singleton), 
                RegistrationsFactory.TypeRegistration<INdDocumentsBackupManager, NdDocumentsBackupManager>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IFileCacheManager, FileCacheManager>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IPdfConverter, PdfConverter>(Lifestyle.Singleton),
                RegistrationsFactory.ConditionalRegistration<IMsOfficeApplicationPdfConverter, PowerPointPdfConverter>(c => c.Consumer.Target.Name.StartsWith("powerPoint"), Lifestyle.Singleton),
                RegistrationsFactory.ConditionalRegistration<IMsOfficeApplicationPdfConverter, ExcelPdfConverter>(c => c.Consumer.Target.Name.StartsWith("excel"), Lifestyle.Singleton),
                RegistrationsFactory.ConditionalRegistration<IMsOfficeApplicationPdfConverter, WordPdfConverter>(c => c.Consumer.Target.Name.StartsWith("word"), Lifestyle.Singleton),
                RegistrationsFactory.ConditionalRegistration<IMsOfficeApplicationPdfConverter, VisioPdfConverter>(c => c.Consumer.Target.Name.StartsWith("visio"), Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IRandomNamesGenerator, RandomNamesGenerator>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<UploadManager>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IDocumentUploader<DocumentUploadObject, StorageItemInfo>, BusinessLogic.Uploading.DocumentUploader>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IDocumentUploader<DocumentAttachmentUploadObject, DocumentAttachment>, DocumentAttachmentUploader>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<INdWebBridge, NdWebBridge>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IEchoingProcess, Echoing>(Lifestyle.Singleton),
                RegistrationsFactory.InitializerRegistration<IEchoingProcess>(instance =>
                {
                    // Sets two properties on the echoing process from two separate settings
                    // classes. The working folder is the root folder FileSystemPathsProvider
                    // derives from the Common project's settings. Both Properties namespaces are
                    // imported and each has a Settings class, so an unqualified Settings would be
                    // ambiguous; hence the Common. and Client. prefixes.
                    instance.WorkFolder = FileSystemPathsProvider.GetRootFolder(Common.Properties.Settings.Default);
                    // The interval comes from the Client project's own settings and is read when
                    // this initializer runs. This code does not push a later change of the setting
                    // into an instance that has already been initialized.
                    instance.ClosedFilesCheckInterval = Client.Properties.Settings.Default.ClosedFilesCheckInterval;
                }),
                RegistrationsFactory.TypeRegistration<MetadataPersistenceManager>(Lifestyle.Singleton),
                RegistrationsFactory.InitializerRegistration<MetadataPersistenceManager>(instance => { instance.MarkVersionAsOfficialOnUpload = true; }),
                RegistrationsFactory.TypeRegistration<IInstallerAdapter, InstallerAdapter>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IAutoUpdateManager, RenviDexAutoUpdateManager>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IThreadingTimer, ThreadingTimer>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IAuthenticationAdapter, EchoingAuthenticationAdapter>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IObtainDocumentResultConsumer<ObtainDocumentResult>, ObtainDocumentResultConsumer>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IObtainDocumentResultConsumer<OfflineObtainDocumentResult>, OfflineObtainDocumentResultConsumer>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IEchoingClientFacade, EchoingClientFacade>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IEchoingServiceAdapter, EchoingServiceAdapter>(Lifestyle.Singleton),
                RegistrationsFactory.InitializerRegistration<IEchoingServiceAdapter>(instance => instance.DecoratorArea = DecoratorArea.EchoingService),
                RegistrationsFactory.TypeRegistration<INdFileExplorerAdapter, NdFileExplorerAdapter>(Lifestyle.Singleton),
                RegistrationsFactory.InitializerRegistration<INdFileExplorerAdapter>(instance => instance.DecoratorArea = DecoratorArea.EchoingService),
                RegistrationsFactory.TypeRegistration<ICabinetManagementAdapter, CabinetManagementAdapter>(Lifestyle.Singleton),
                RegistrationsFactory.InitializerRegistration<ICabinetManagementAdapter>(instance => instance.DecoratorArea = DecoratorArea.EchoingService),
                RegistrationsFactory.TypeRegistration<IAssemblyVersionProvider, AssemblyVersionProvider>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<ObtainDocumentWorker>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<OfflineObtainDocumentWorker>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<ICheckoutManager, CheckoutManager>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IOfficeInstalledProductsChecker, OfficeInstalledProductsChecker>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IUserAgentProvider, UserAgentProvider>(Lifestyle.Singleton), 
                RegistrationsFactory.TypeRegistration<IPdfApplicationsInfoReader, PdfApplicationsInfoReader>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IDocumentStarter, DocumentStarter>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<NotificationAreaViewModel>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<LoginOperationViewModel>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<SwitchToOnlineModePopupViewModel>(Lifestyle.Singleton),
                // TabViewModels
                RegistrationsFactory.ConditionalRegistration<INotificationAreaDocumentListViewModel, GroupedByDateNotificationsViewModel>(c => c.Consumer.Target.Name.StartsWith("groupedByDateNotificationsViewModel"), Lifestyle.Singleton),
                RegistrationsFactory.ConditionalRegistration<INotificationAreaDocumentListViewModel, CachedDocumentsListViewModel>(c => c.Consumer.Target.Name.StartsWith("cachedDocumentsListViewModel"), Lifestyle.Singleton),
                RegistrationsFactory.ConditionalRegistration<INotificationAreaDocumentListViewModel, HomeDocumentsListViewModel>(c => c.Consumer.Target.Name.StartsWith("homeDocumentsListViewModel"), Lifestyle.Singleton),
                // DocumentImport should be the last tab, so registering after others
                RegistrationsFactory.CustomRegistration(container =>
                {
                    // Creates one singleton Registration for DocumentImportTabViewModel by hand so
                    // that two services can share it. The container here is the lambda's
                    // SimpleInjector Container parameter, not the module's field. If there were
                    // two separate type registrations instead, each service would get its own
                    // singleton instance, and the tab and the ongoing-uploads consumer would hold
                    // different objects.
                    Registration registration = Lifestyle.Singleton.CreateRegistration(typeof (DocumentImportTabViewModel), container);

                    // Makes the shared registration a conditional INotificationAreaTabViewModel.
                    // It is served only to a consumer whose parameter or property name starts with
                    // "documentImportTabViewModel", using the same case-sensitive name matching as
                    // the other conditional entries.
                    container.RegisterConditional<INotificationAreaTabViewModel>(registration, c => c.Consumer.Target.Name.StartsWith("documentImportTabViewModel"));
                    // Points IDocumentImportOngoingUploads at the same Registration object.
                    // Resolving this interface therefore yields the very
                    // DocumentImportTabViewModel instance the tab consumer receives, not a second
                    // copy.
                    container.AddRegistration<IDocumentImportOngoingUploads>(registration);
                }),
                RegistrationsFactory.InitializerRegistration<NotificationAreaViewModel>(instance =>
                {
                    // Gives the singleton NotificationAreaViewModel the command captured in the
                    // constructor. The field is read when the initializer runs, and whatever
                    // object the caller supplied, null included, is assigned unchanged.
                    instance.ExitCommand = exitCommand;
                }),
                RegistrationsFactory.TypeRegistration<INotificationsSettingsAdapter, NotificationsSettingsAdapter>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IDocumentNotificationsSettingsAdapter, DocumentNotificationsSettingsAdapter>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IEchoingSettingsAdapter, EchoingSettingsAdapter>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<INotifyUploadFailedAdapter, NotifyUploadFailedAdapter>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IProfileColumnsHelper, ProfileColumnsHelper>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IInternetConnectionAdapter, InternetConnectionAdapter>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IAddinActivationAdapter, AddinActivationAdapter>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IDisabledAddinsRegistryWrapper, DisabledAddinsRegistryWrapper>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IConnectionMonitor, ConnectionMonitor>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<INetworkAvailabilityObservableProvider, NetworkAvailabilityObservableProvider>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<INotificationAreaMessageHandlerFacade, NotificationAreaMessageHandlerFacade>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IRecentDocumentsDataSource, RecentDocumentsDataSource>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IDocumentMessageHandler<VersionUploadProgressNotificationMessage>, UploadProgressMessageHandler>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IDocumentMessageHandler<IVersionNotificationMessage>, VersionNotificationMessageBaseHandler>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IDocumentMessageHandler<IVersionOpenStateMessage>, VersionOpenStateMessageHandler>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IDocumentMessageHandler<DeleteDocumentVersionMessage>, DeleteDocumentVersionMessageHandler>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IDocumentMessageHandler<DocumentDeletedFromEchoMessage>, DocumentDeletedFromEchoMessageHandler>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IDocumentMessageHandler<DocumentDoesNotExistMessage>, DocumentDoesNotExistMessageHandler>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IDocumentMessageHandler<VersionWaitingForConnectionStateMessage>, WaitingForConnectionMessageHandler>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IDocumentMessageHandler<DocumentInfoNotificationMessage>, DocumentInfoNotificationMessageHandler>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IDocumentMessageHandler<DocumentStatusMessage>, DocumentStatusMessageHandler>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IDocumentMessageHandler<DocumentOrVersionDeletedOnServerMessage>, DocumentOrVersionDeletedOnServerMessageHandler>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IEmailsCreator, EmailsCreator>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IOutlookWrapper, OutlookWrapper>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IEmailLinksPlacer, EmailLinksPlacer>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IEmailAttachmentsRegistrationHelper, EmailAttachmentsRegistrationHelper>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IEmailPropertiesHelper, EmailPropertiesHelper>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IOpenDocumentsScheduler, OpenDocumentsScheduler>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IOpenDocumentsInspector, OpenDocumentsInspector>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IFileExtensionMapper, FileExtensionMapper>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IOfficeAppInspector, OfficeAppInspector>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<ISplunkApiClient, SplunkApiClient>(),
                RegistrationsFactory.InstanceRegistration(this.ongoingUploads),
                RegistrationsFactory.ConditionalRegistration<IMsOfficeApplicationOperationsWrapper, PowerPointApplicationOperationsWrapper>(c => c.Consumer.Target.Name.StartsWith("powerPoint"), Lifestyle.Singleton),
                RegistrationsFactory.ConditionalRegistration<IMsOfficeApplicationOperationsWrapper, ExcelApplicationOperationsWrapper>(c => c.Consumer.Target.Name.StartsWith("excel"), Lifestyle.Singleton),
                RegistrationsFactory.ConditionalRegistration<IMsOfficeApplicationOperationsWrapper, WordApplicationOperationsWrapper>(c => c.Consumer.Target.Name.StartsWith("word"), Lifestyle.Singleton),
                RegistrationsFactory.ConditionalRegistration<IMsOfficeApplicationOperationsWrapper, VisioApplicationOperationsWrapper>(c => c.Consumer.Target.Name.StartsWith("visio"), Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IMsOfficeApplicationManager, MsOfficeApplicationManager>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IDlpRuleChecker, DlpRuleChecker>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<ISplunkEventsPublisher, SplunkEventsPublisher>(Lifestyle.Singleton),
                RegistrationsFactory.ConditionalRegistration<SplunkEventsPublisher, ICryptographer>(new Cryptographer(), Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IResourceCultureManager, ClientResourceCultureManager>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<ISplunkEventsUploader, SplunkEventsUploader>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<ILoginProvider, RequestLoginProvider>(Lifestyle.Singleton),
                RegistrationsFactory.ConditionalRegistration<IEmailDedupSearchStrategy, ContainerEmailDedupSearchStrategy>(c => c.Consumer.Target.Name.StartsWith("containerEmailDedupSearchStrategy"), Lifestyle.Singleton),
                RegistrationsFactory.ConditionalRegistration<IEmailDedupSearchStrategy, CabinetEmailDedupSearchStrategy>(c => c.Consumer.Target.Name.StartsWith("cabinetEmailDedupSearchStrategy"), Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IDradaZoAPI, DradaZoAPI>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IRenviDexHandOffManager, RenviDexHandOffManager>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IExtensionRelatedApplicationsSettingsReader, ExtensionRelatedApplicationsSettingsReader>(Lifestyle.Singleton),
                RegistrationsFactory.OpenGenericRegistration(typeof(IContextManager<>), typeof(ContextManager<>), Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<FileNameFormatTemplateHelper>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IChecksumProvider, ChecksumProvider>(Lifestyle.Singleton)
            };
    }
}
