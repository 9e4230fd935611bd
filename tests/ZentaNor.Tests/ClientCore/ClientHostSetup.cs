using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using LiteDB;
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
using ZentaNor.Client.Dal;
using ZentaNor.Client.BusinessLogic.DocumentImport;
using ZentaNor.Client.Dal.ConnectionManagement;
using ZentaNor.Client.Dal.ConnectionManagement.Interfaces;
using ZentaNor.Client.Dal.Entities;
using ZentaNor.Client.Dal.Repositories;
using ZentaNor.Client.Dal.Repositories.Interfaces;
using ZentaNor.Client.Dal.Security;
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
    // RestModule, SettingsModule, InfrastructureModule, DecoratorsModule, LoggingModule, DocumentUploaderModule), the lines of
    // DalModule that the echoing's adapters need (DalModule makes its refresh-token cryptographer from WindowsIdentity.User, which
    // Mono does not implement) and, until ClientModule compiles, the lines of ClientModule that the echoing needs. The REST API is
    // the fake on this machine, the echo and the local database sit in a folder of their own, the folder cleaners run on a clock
    // the test moves, and what stands for Windows, Office and the windows (network state, the sign-in window, add-in
    // tracking, open-document polling, document import, Splunk) is a mock.
    public sealed class ClientHost : IDisposable
    {
        public const string UserId = "user-1";

        public class FakeApiClientData : TestClientData
        {
            public FakeApiClientData(FakeApiServer server) : base(server.BaseUrl)
            {
            }
        }

        internal class DalLines : BaseSimpleInjectorModule
        {
            public DalLines(ISimpleInjectorRegistrationFactory factory) : base(factory)
            {
            }

            public override ICollection<IRegistration> GetRegistrations() => new List<IRegistration>
            {
                RegistrationsFactory.InstanceRegistration<IEchoingSettings>(Settings.Default),
                RegistrationsFactory.ConditionalRegistration<AuthenticationStorageAdapter, ICryptographer>(LocalDatabase.CreateCryptographer(), Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IUnitOfWork, UnitOfWork>(Lifestyle.Transient),
                RegistrationsFactory.TypeRegistration<IDataBaseRepository<SettingInfoEntity>, SettingsRepository>(),
                RegistrationsFactory.TypeRegistration<IDataBaseRepository<AuthenticationDataEntity>, AuthenticationDataRepository>(),
                RegistrationsFactory.TypeRegistration<IDataBaseRepository<UserInfoEntity>, UserInfoRepository>(),
                RegistrationsFactory.TypeRegistration<IDataBaseRepository<CheckedOutDocInfoEntity>, CheckedOutDocInfoRepository>(),
                RegistrationsFactory.TypeRegistration<IDataBaseRepository<DocumentEchoInfoEntity>, DocumentEchoInfoRepository>(),
                RegistrationsFactory.TypeRegistration<IDataBaseRepository<NdDocumentEchoInfoEntity>, NdDocumentEchoInfoRepository>(),
                RegistrationsFactory.TypeRegistration<IDataBaseRepository<NdProfileAttributeEntity>, NdProfileAttributesRepository>(),
                RegistrationsFactory.TypeRegistration<IDataBaseRepository<DocumentStatusEntity>, DocumentStatusesRepository>(),
                RegistrationsFactory.TypeRegistration<IDataBaseRepository<DocumentVersionStatusEntity>, DocumentVersionStatusesRepository>(),
                RegistrationsFactory.TypeRegistration<IDataBaseRepository<DeletedDocumentEntity>, DeletedDocumentsRepository>(),
                RegistrationsFactory.TypeRegistration<IDataBaseRepository<DocumentAttachmentEchoInfoEntity>, DocumentAttachmentEchoInfoRepository>(),
                RegistrationsFactory.TypeRegistration<IDataBaseRepository<TaskQueueEntity>, TaskQueueRepository>(),
                RegistrationsFactory.TypeRegistration<IDataBaseRepository<MipPolicyInfoEntity>, MipPolicyInfoRepository>(),
                RegistrationsFactory.TypeRegistration<IDataBaseRepository<LocalCachedDocumentEntity>, LocalCachedDocumentsRepository>(),
                RegistrationsFactory.TypeRegistration<IDataBaseRepository<RecentLocationEntity>, RecentLocationRepository>(),
                RegistrationsFactory.TypeRegistration<IDataBaseRepository<CommonRecentLocationEntity>, CommonRecentLocationsRepository>(),
                RegistrationsFactory.TypeRegistration<IDataBaseRepository<SuggestedRecentLocationEntity>, SuggestiveRecentLocationsRepository>(),
                RegistrationsFactory.TypeRegistration<IDataBaseRepository<OutlookItemLocationMetadataEntity>, OutlookItemLocationsMetadataRepository>(),
                RegistrationsFactory.TypeRegistration<IDataBaseRepository<PredictionLocalCachingSyncronizationEntity>, PredictionLocalCachingSynchronizationRepository>(),
                RegistrationsFactory.TypeRegistration<IEchoingDataAdapter, EchoingDataAdapter>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IUserSettingsAdapter, UserSettingsAdapter>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IRecentLocationsAdapter, RecentLocationsAdapter>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IOutlookItemLocationsMetadataAdapter, OutlookItemLocationsMetadataAdapter>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<ILocalCachedDocumentsAdapter, LocalCachedDocumentsAdapter>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IPredictionLocalCachingSynchronizationAdapter, PredictionLocalCachingSynchronizationAdapter>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<ICheckoutListAdapter, CheckoutListAdapter>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IDocumentStatusesAdapter, DocumentStatusesAdapter>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IUserAdapter, UserAdapter>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IAuthenticationStorageAdapter, AuthenticationStorageAdapter>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IDeletedDocumentsAdapter, DeletedDocumentsAdapter>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IExtensibilityDataAdapter, ExtensibilityDataAdapter>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IEchoingAttachmentsDataAdapter, EchoingAttachmentsDataAdapter>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IStampingSettingsAdapter, StampingSettingsAdapter>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<ISplunkDataAdapter, SplunkDataAdapter>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<ICabinetTreeStateAdapter, CabinetTreeStateAdapter>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IImportedWebSitesAdapter, ImportedWebSitesAdapter>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IFolderViewDataAdapter, FolderViewDataAdapter>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IMipPoliciesDataAdapter, MipPoliciesDataAdapter>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IConnectionStringBuilder, LiteDbConnectionStringBuilder>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IDataBaseConnector<ILiteDatabase>, DirectLiteDbConnector>(Lifestyle.Singleton),
                RegistrationsFactory.InstanceRegistration<IConnectionSettings>(
                    new ConnectionSettings(ClientSettings.Default, Settings.Default, Settings.Default), Lifestyle.Singleton),
            };
        }

        private class HostLines : BaseSimpleInjectorModule
        {
            private readonly ClientHost host;

            public HostLines(ISimpleInjectorRegistrationFactory factory, ClientHost host) : base(factory) => this.host = host;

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
                RegistrationsFactory.InstanceCreatorRegistration<IEchoingProcess>(() => host.CreateEchoing(), Lifestyle.Singleton),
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
                RegistrationsFactory.InstanceRegistration(Mock.Of<IDocumentUploader<DocumentAttachmentUploadObject, ZentaNor.Rest.Contracts.Models.V2.DocumentAttachment>>()),
            };

            public override ICollection<IRegistration> GetOverrideRegistrations() => new List<IRegistration>
            {
                RegistrationsFactory.TypeRegistration<IClientData, FakeApiClientData>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IExceptionLogger, RecordingExceptionLogger>(Lifestyle.Singleton),
            };
        }

        private class Builder : InjectionContainerBuilderBase
        {
            public Builder(IInjectionContainer container, ISimpleInjectorRegistrationFactory factory, ClientHost host)
                : base(container, new RegistrationsComparer())
            {
                var settings = Settings.Default;
                var hosts = new HostInfoCollection { new HostInfo { Name = "zentanor.test", ClientId = "client-1", ClientSecret = "secret-1", IsInternal = "false" } };
                Modules.Add(new DalLines(factory));
                Modules.Add(new DradaZoModule(factory, settings, hosts));
                Modules.Add(new RestModule(factory));
                Modules.Add(new SettingsModule(factory));
                Modules.Add(new InfrastructureModule(factory));
                Modules.Add(new DecoratorsModule(factory));
                Modules.Add(new ZentaNor.Logger.NLogImplementation.SimpleInjector.LoggingModule(factory));
                Modules.Add(new DocumentUploaderModule(factory, settings, ClientSettings.Default, ClientSettings.Default));
                Modules.Add(new HostLines(factory, host));
            }
        }

        private readonly FakeApiServer server;
        private readonly IInjectionContainer previousContainer;
        private readonly IInjectionContainer previousDecoratorsContainer;

        public ClientHost(FakeApiServer server)
        {
            this.server = server;
            Folder = Path.Combine(Path.GetTempPath(), "ZentaNor.ClientHost." + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            var settings = Settings.Default;
            settings.DataBaseFolderPath = Folder;
            settings.Host = "zentanor.test";
            Connection.Setup(monitor => monitor.GetCurrentConnectionState()).Returns(Client.Common.Contracts.Enums.ConnectionToZentaNorState.Connected);
            Connection.Setup(monitor => monitor.ConnectionStateChangedObservable).Returns(System.Reactive.Linq.Observable.Never<Client.Common.Contracts.Enums.ConnectionToZentaNorState>());
            Container = new Builder(ContainerFactory.CreateContainer(), new SimpleInjectorRegistrationFactory(), this).InitializeContainer();
            previousContainer = InjectionContainer.Current;
            previousDecoratorsContainer = DecoratorsInjectionContainer.Current;
            InjectionContainer.Current = Container;
            DecoratorsInjectionContainer.Current = Container;
        }

        public string Folder { get; }

        // The message boxes' IMessageProvider names WPF types, which Mono cannot load: the echoing gets none (it shows a message
        // only when something goes wrong), its other parts come from the container.
        private IEchoingProcess CreateEchoing()
        {
            var constructor = typeof(Echoing).GetConstructors().Single();
            var echoing = (Echoing)constructor.Invoke(constructor.GetParameters()
                .Select(parameter => parameter.ParameterType == typeof(IMessageProvider) ? null : Container.Resolve(parameter.ParameterType))
                .ToArray());
            echoing.WorkFolder = Folder;
            return echoing;
        }

        public HistoricalScheduler Clock { get; } = new HistoricalScheduler(DateTimeOffset.UtcNow);

        public Mock<IConnectionMonitor> Connection { get; } = new Mock<IConnectionMonitor>();

        public IInjectionContainer Container { get; }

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

        public RecordingExceptionLogger Logged => (RecordingExceptionLogger)Container.Resolve<IExceptionLogger>();

        public void Dispose()
        {
            InjectionContainer.Current = previousContainer;
            DecoratorsInjectionContainer.Current = previousDecoratorsContainer;
            Container.Resolve<IDataBaseConnector<ILiteDatabase>>().GetConnection().Dispose();
            Container.Dispose();
            try
            {
                Directory.Delete(Folder, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
