/*
 * Builds a client host for tests on top of LocalDatabase. The constructor stores the fake server
 * and sets up the connection mock, because HostLines reads both when the container is built. It
 * then creates LocalDatabase with the library modules and HostLines, and makes that container the
 * static InjectionContainer and DecoratorsInjectionContainer. SignInAndStartEchoing saves a user
 * and tokens through the container's adapters, then resolves and starts the echoing, which
 * CreateEchoing builds by reflection. Dispose puts the previous static containers back before
 * disposing the database, so a host must be disposed before the next one is made.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using Moq;
using SimpleInjector;
using ZentaNor.Client.BusinessLogic;
using ZentaNor.Client.BusinessLogic.EmailDedupSearch;
using ZentaNor.Client.BusinessLogic.FolderCleaners;
using ZentaNor.Client.BusinessLogic.Uploading;
using ZentaNor.Client.COM;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Interfaces.DisabledAddinsTracking;
using ZentaNor.Client.Common.Contracts.Interfaces.PdfConversion;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.BusinessLogic.DocumentImport;
using ZentaNor.Client.IoCModules;
using ZentaNor.Client.BusinessLogic.OpenDocuments;
using ZentaNor.Contexts;
using ZentaNor.Contexts.Interfaces;
using ZentaNor.Decorators.Contract.DecoratorFactories;
using ZentaNor.IoC.Interfaces;
using InjectionContainer = ZentaNor.Client.Common.Contracts.Infrastructure.InjectionContainer;
using ZentaNor.IoC.SimpleInjector;
using ZentaNor.Rest.Client.DTO;
using ZentaNor.Rest.Contracts;
using ZentaNor.Rest.Infrastructure.Interfaces;
using ZentaNor.Tests.Rest;
using ClientSettings = ZentaNor.Client.Properties.Settings;
using Settings = ZentaNor.Client.Common.Properties.Settings;

namespace ZentaNor.Tests.ClientCore
{
    // The client host's container as EchoingClientContainerBuilder builds it: the modules that are in the library (DradaZoModule,
    // RestModule, SettingsModule, InfrastructureModule, DecoratorsModule, LoggingModule, DocumentUploaderModule), the local
    // database as DalModule registers it (LocalDatabase) and the lines of ClientModule that the echoing needs (ClientModule also
    // registers the windows' view models, which Mono cannot load: see ClientStartTests). The REST API is
    // the fake on this machine, the echo and the local database sit in a folder of their own, the folder cleaners run on a clock
    // the test moves, and what stands for Windows, Office and the windows (network state, the sign-in window, add-in
    // tracking, open-document polling, document import, Splunk) is a mock.
    public sealed class ClientHost : IDisposable
    {
        /// <summary>
        /// The same id is saved as the current user by SignInAndStartEchoing.
        /// </summary>
        public const string UserId = "user-1";

        /// <summary>
        /// Points the client's API calls at the fake server's base URL; the client id matches the
        /// one SignInAndStartEchoing saves tokens under and the HostInfo built in the constructor.
        /// </summary>
        public class FakeApiClientData : TestClientData, IClientData
        {
            public FakeApiClientData(FakeApiServer server) : base(server.BaseUrl)
            {
            }

            // The client of the host's settings, as the host's ClientData answers.
            string IClientData.GetClientId() => "client-1";
        }

        /// <summary>
        /// Holds the host so its registrations can read the server, clock and connection mock, and
        /// can defer building the echoing to CreateEchoing.
        /// </summary>
        private class HostLines : BaseSimpleInjectorModule
        {
            private readonly ClientHost host;

            public HostLines(ISimpleInjectorRegistrationFactory factory, ClientHost host) : base(factory) => this.host = host;

            /// <summary>
            /// This runs while LocalDatabase builds the container, which is why the constructor
            /// assigns server before creating LocalDatabase. IEchoingProcess goes through a
            /// delegate, so CreateEchoing runs only when it is first resolved, after database is
            /// set, and only once because the registration is a singleton. The two email-dedup
            /// strategies are picked by the consumer's parameter name: a parameter named
            /// cabinetEmailDedupSearchStrategy gets CabinetEmailDedupSearchStrategy. The Mock.Of
            /// instances answer true for IsInternetConnected and TryLogin, and return defaults
            /// elsewhere.
            /// </summary>
            public override ICollection<IRegistration> GetRegistrations() => new List<IRegistration>
            {
                RegistrationsFactory.InstanceRegistration(host.server),
                RegistrationsFactory.InstanceRegistration<IScheduler>(host.Clock),
                RegistrationsFactory.TypeRegistration<IFolderWithTrackedDocumentsCleaner<DocumentEchoInfo>, EchoFolderCleaner>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IFolderWithTrackedDocumentsCleaner<DocumentAttachmentEchoInfo>, ComparisonsFolderCleaner>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IFolderCleaner, DocumentsBackupFolderCleaner>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<INdDocumentsBackupManager, NdDocumentsBackupManager>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IFileCacheManager, FileCacheManager>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IRandomNamesGenerator, RandomNamesGenerator>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<UploadManager>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IDocumentUploader<DocumentUploadObject, StorageItemInfo>, Client.BusinessLogic.Uploading.DocumentUploader>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IDocumentUploader<DocumentAttachmentUploadObject, ZentaNor.Rest.Contracts.Models.V2.DocumentAttachment>, DocumentAttachmentUploader>(Lifestyle.Singleton),
                RegistrationsFactory.InstanceCreatorRegistration<IEchoingProcess>(() => host.CreateEchoing(), Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IAuthenticationAdapter, EchoingAuthenticationAdapter>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<MetadataPersistenceManager>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IEchoingClientFacade, EchoingClientFacade>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<ObtainDocumentWorker>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<OfflineObtainDocumentWorker>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<ICheckoutManager, CheckoutManager>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<INotificationsSettingsAdapter, NotificationsSettingsAdapter>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IEchoingSettingsAdapter, EchoingSettingsAdapter>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IProfileColumnsHelper, ProfileColumnsHelper>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IRenviDexHandOffManager, RenviDexHandOffManager>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<FileNameFormatTemplateHelper>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IDateTimeHelper, DateTimeHelper>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IRepositoryOptionsHelper, RepositoryOptionsHelper>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<INdFileExplorerAdapter, NdFileExplorerAdapter>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<ICabinetManagementAdapter, CabinetManagementAdapter>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IThreadingTimer, ThreadingTimer>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<ZentaNor.Checksum.Interfaces.IChecksumProvider, ZentaNor.Checksum.ChecksumProvider>(Lifestyle.Singleton),
                RegistrationsFactory.ConditionalRegistration<IEmailDedupSearchStrategy, ContainerEmailDedupSearchStrategy>(c => c.Consumer.Target.Name.StartsWith("containerEmailDedupSearchStrategy"), Lifestyle.Singleton),
                RegistrationsFactory.ConditionalRegistration<IEmailDedupSearchStrategy, CabinetEmailDedupSearchStrategy>(c => c.Consumer.Target.Name.StartsWith("cabinetEmailDedupSearchStrategy"), Lifestyle.Singleton),
                RegistrationsFactory.InstanceRegistration(Mock.Of<IInternetConnectionAdapter>(adapter => adapter.IsInternetConnected() == true)),
                RegistrationsFactory.OpenGenericRegistration(typeof(IContextManager<>), typeof(ContextManager<>), Lifestyle.Singleton),
                RegistrationsFactory.InstanceRegistration(host.Connection.Object),
                RegistrationsFactory.InstanceRegistration(Mock.Of<IRequestLoginProvider>(login => login.TryLogin() == true)),
                RegistrationsFactory.InstanceRegistration(Mock.Of<IAddinActivationAdapter>()),
                RegistrationsFactory.InstanceRegistration(Mock.Of<IOpenDocumentsScheduler>()),
                RegistrationsFactory.InstanceRegistration(Mock.Of<IMsOfficeApplicationManager>()),
                RegistrationsFactory.InstanceRegistration(Mock.Of<IPdfConverter>()),
                RegistrationsFactory.InstanceRegistration(Mock.Of<IDocumentImportService>()),
                RegistrationsFactory.InstanceRegistration(Mock.Of<ISplunkEventsPublisher>()),
            };

            /// <summary>
            /// IClientData and IExceptionLogger go in the override list, not the ordinary one.
            /// Logged casts the resolved IExceptionLogger to RecordingExceptionLogger, which works
            /// only if this registration is the one the container resolves.
            /// </summary>
            public override ICollection<IRegistration> GetOverrideRegistrations() => new List<IRegistration>
            {
                RegistrationsFactory.TypeRegistration<IClientData, FakeApiClientData>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IExceptionLogger, RecordingExceptionLogger>(Lifestyle.Singleton),
            };
        }

        private readonly FakeApiServer server;
        private readonly LocalDatabase database;
        /// <summary>
        /// The static containers in place before this host; Dispose restores them.
        /// </summary>
        private readonly IInjectionContainer previousContainer;
        private readonly IInjectionContainer previousDecoratorsContainer;

        /// <summary>
        /// The steps before LocalDatabase must stay ahead of it: HostLines reads server and
        /// Connection.Object while the container is built.
        /// </summary>
        public ClientHost(FakeApiServer server)
        {
            this.server = server;
            var settings = Settings.Default;
            settings.Host = "zentanor.test";
            // The monitor always reports Connected.
            Connection.Setup(monitor => monitor.GetCurrentConnectionState()).Returns(Client.Common.Contracts.Enums.ConnectionToZentaNorState.Connected);
            // Observable.Never emits nothing and never completes, so the connection state seen by
            // the client never changes during a test.
            Connection.Setup(monitor => monitor.ConnectionStateChangedObservable).Returns(System.Reactive.Linq.Observable.Never<Client.Common.Contracts.Enums.ConnectionToZentaNorState>());
            var factory = new SimpleInjectorRegistrationFactory();
            // The single host's name matches settings.Host and its client id matches
            // FakeApiClientData's, so host lookups and token storage agree on "client-1".
            var hosts = new HostInfoCollection { new HostInfo { Name = "zentanor.test", ClientId = "client-1", ClientSecret = "secret-1", IsInternal = "false" } };
            database = new LocalDatabase(
                new DradaZoModule(factory, settings, hosts),
                new RestModule(factory),
                new SettingsModule(factory),
                new InfrastructureModule(factory),
                new DecoratorsModule(factory),
                new ZentaNor.Logger.NLogImplementation.SimpleInjector.LoggingModule(factory),
                new DocumentUploaderModule(factory, settings, ClientSettings.Default, ClientSettings.Default),
                new HostLines(factory, this));
            // The current static containers are saved before being replaced, so Dispose can put
            // them back.
            previousContainer = InjectionContainer.Current;
            previousDecoratorsContainer = DecoratorsInjectionContainer.Current;
            // Code that reads the static containers, such as woven decorator calls, now resolves
            // from this host's container.
            InjectionContainer.Current = Container;
            DecoratorsInjectionContainer.Current = Container;
        }

        public string Folder => database.Folder;

        // The message boxes' IMessageProvider names WPF types, which Mono cannot load: the echoing gets none (it shows a message
        // only when something goes wrong), its other parts come from the container.
        private IEchoingProcess CreateEchoing()
        {
            // Single throws if Echoing has more than one public constructor.
            var constructor = typeof(Echoing).GetConstructors().Single();
            // Each constructor parameter is resolved from the container, except IMessageProvider,
            // which gets null.
            var echoing = (Echoing)constructor.Invoke(constructor.GetParameters()
                .Select(parameter => parameter.ParameterType == typeof(IMessageProvider) ? null : Container.Resolve(parameter.ParameterType))
                .ToArray());
            // Points the echoing's work folder at the database's temporary folder, so Dispose
            // removes both.
            echoing.WorkFolder = Folder;
            return echoing;
        }

        /// <summary>
        /// The scheduler starts at the current UTC time and moves only when the test advances it,
        /// so timed work such as the folder cleaners runs only then.
        /// </summary>
        public HistoricalScheduler Clock { get; } = new HistoricalScheduler(DateTimeOffset.UtcNow);

        /// <summary>
        /// Tests can change the setups on this mock; the container holds its Object.
        /// </summary>
        public Mock<IConnectionMonitor> Connection { get; } = new Mock<IConnectionMonitor>();

        public IInjectionContainer Container => database.Container;

        // What the sign-in leaves behind (the user in the local database, the tokens of the host's client), then the echoing's start.
        public IEchoingProcess SignInAndStartEchoing()
        {
            Container.Resolve<IUserAdapter>().SaveCurrentUserData(new NdUserInfo { Id = UserId, DisplayName = "J. Doe" });
            Container.Resolve<IAuthenticationStorageAdapter>().SaveTokens(
                new NdRefreshTokenResponse { AccessToken = "access-1", RefreshToken = "refresh-1", ExpiresIn = 3600 }, "client-1");
            var echoing = Container.Resolve<IEchoingProcess>();
            echoing.Start();
            return echoing;
        }

        /// <summary>
        /// Throws InvalidCastException if the container resolves an IExceptionLogger of another
        /// type.
        /// </summary>
        public RecordingExceptionLogger Logged => (RecordingExceptionLogger)Container.Resolve<IExceptionLogger>();

        /// <summary>
        /// The static containers are restored before the database disposes its container, so they
        /// never point at a disposed container afterwards.
        /// </summary>
        public void Dispose()
        {
            InjectionContainer.Current = previousContainer;
            DecoratorsInjectionContainer.Current = previousDecoratorsContainer;
            database.Dispose();
        }
    }
}
