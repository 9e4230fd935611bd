/*
 * Sets up the sync client's dependency injection as a Unity container extension. The constructor
 * reads the application's Enterprise Library configuration and installs the log writer and the
 * exception manager as process-wide static entry points. Initialize runs when the extension is
 * added to a container. It registers the refresh-token cryptographer and the exception manager as
 * ready-made instances, then maps each service interface to its implementation. Most mappings are
 * container-controlled singletons; the rest are transient or, in one case, per-resolve. Because
 * the exception manager is built in the constructor, it already exists when Initialize registers
 * it.
 */
using System;
using System.Collections.Generic;
using System.Security.Principal;

using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using Microsoft.Practices.Unity;

using ZentaNor.Checksum;
using ZentaNor.Checksum.Interfaces;
using ZentaNor.Client.BusinessLogic;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.DocumentUploader;
using ZentaNor.DocumentUploader.Contracts.Interfaces;
using ZentaNor.DocumentUploader.Helpers;
using ZentaNor.DocumentUploader.Interfaces;
using ZentaNor.DocumentUploader.ParallelExecutor;
using ZentaNor.IoC.Interfaces;
using ZentaNor.Logger;
using ZentaNor.Rest.Infrastructure.Interfaces;
using ZentaNor.SyncClient.Common.DocumentUploader;
using ZentaNor.SyncClient.Common.DocumentUploader.Interfaces;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity;
using ZentaNor.SyncClient.Common.Infrastructure.DataConsistency;
using ZentaNor.SyncClient.Common.Infrastructure.DataConsistency.Actions;
using ZentaNor.SyncClient.Common.Infrastructure.NDSyncClientSynchronizer;
using ZentaNor.SyncClient.Common.Infrastructure.NDSyncStorageSynchronizer;
using ZentaNor.SyncClient.Common.Infrastructure.NDSyncStorageSynchronizer.Interfaces;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.FileSystemListener.Factories;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.LocalChangesTracking;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.LocalChangesTracking.Providers;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.OpenedDocumentsManager;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.OpenedDocumentsManager.Factories;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Actions;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Providers.ContainersLocks;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Strategies.NewDocument;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Strategies.PullSync;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Factories;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Providers;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActions;
using ZentaNor.SyncClient.Common.Infrastructure.TempFile;
using ZentaNor.SyncClient.Cryptographer;
using IUserSettingsAdapter = ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity.IUserSettingsAdapter;
using IFileInfoHelper = ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity.IFileInfoHelper;
using FileInfoHelper = ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity.FileInfoHelper;
using IEnvironmentHelper = ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity.IEnvironmentHelper;

namespace ZentaNor.SyncClient.Common.Infrastructure
{
  /// <summary>
  /// Adding an instance to a container, for example through AddNewExtension or AddExtension, makes
  /// Unity call Initialize with Container set to that container; nothing is registered before then.
  /// </summary>
  public class InfrastructureModule : UnityContainerExtension
  {
    /// <summary>
    /// Built once in the constructor and later registered in the container, so code that resolves
    /// ExceptionManager and code that goes through the static ExceptionPolicy use the same object.
    /// </summary>
    private readonly ExceptionManager exceptionManager;

    /// <summary>
    /// Static logging and exception state is set here rather than in Initialize, so it is in place
    /// as soon as the module is constructed, even before it is added to a container.
    /// </summary>
    public InfrastructureModule()
    {
      // Both the logging and the exception-handling factories read from this single source, so
      // their settings come from the same configuration.
      IConfigurationSource configurationSource = ConfigurationSourceFactory.Create();

      // The factory reads the exception-handling policies defined in the configuration source; the
      // manager is created from it further down.
      var exceptionPolicyFactory = new ExceptionPolicyFactory(configurationSource);

      // The log writer is installed before the exception manager is created or published, so it is
      // already in place before any exception policy can run. Passing false for throwIfSet lets a
      // second call replace an existing writer instead of throwing.
      Microsoft.Practices.EnterpriseLibrary.Logging.Logger.SetLogWriter(new LogWriterFactory(configurationSource).Create(), false);
      // The manager holds every exception policy found in the configuration; a policy name that is
      // not configured fails when it is used, not here.
      exceptionManager = exceptionPolicyFactory.CreateManager();

      // Passing true for throwIfSet makes this call throw if an exception manager is already set.
      // Constructing a second module in the same process therefore fails at this point, even
      // though the log writer call above tolerates repetition.
      ExceptionPolicy.SetExceptionManager(exceptionManager, true);
    }

    /// <summary>
    /// Unity resolves lazily, so the order of these calls does not matter for dependencies between
    /// the mapped types. If an interface is registered twice without a name, the later registration
    /// replaces the earlier one.
    /// </summary>
    protected override void Initialize()
    {
      // The cryptographer is created here with its entropy and salt already set, so every consumer
      // receives an initialized object and none has to set it up.
      RefreshTokenCryptographer cryptographer = CreateRefreshTokenCryptographer();

      // The explicit container-controlled lifetime makes the container own the instance: it
      // returns this object for every resolve of ICryptographer and disposes it with the container
      // if it is disposable.
      Container.RegisterInstance<ICryptographer>(cryptographer, new ContainerControlledLifetimeManager());
      // Registered under the concrete ExceptionManager type with no interface, so only
      // dependencies declared as ExceptionManager receive this instance.
      Container.RegisterInstance(exceptionManager);

      //This kind of lifetime (ContainerControlledLifetimeManager) should be used when we need a lifetime of type "singleton".
      Container.RegisterType<IProtectedSaver, ProtectedSaver>(new ContainerControlledLifetimeManager());
      // Singleton registrations like this one share one instance, and any state it holds, across
      // every component that depends on it in this container.
      Container.RegisterType<INdSyncRootFolderHelper, NdSyncRootFolderHelper>(new ContainerControlledLifetimeManager());
      // Registrations without a lifetime manager are transient. The same class is mapped to two
      // interfaces here, so resolving IProcessesHelper and INdSyncProcessesHelper yields two
      // separate NdSyncProcessesHelper instances, not one shared object.
      Container.RegisterType<IProcessesHelper, NdSyncProcessesHelper>();
      Container.RegisterType<INdSyncProcessesHelper, NdSyncProcessesHelper>();
      Container.RegisterType<IDirectoryAccessManager, DirectoryAccessManagerWrapper>(new ContainerControlledLifetimeManager());
      Container.RegisterType<IFileInfoHelper, FileInfoHelper>(new ContainerControlledLifetimeManager());
      Container.RegisterType<INdSyncFileSystemOperationHelper, NdSyncFileSystemOperationHelper>(new ContainerControlledLifetimeManager());
      Container.RegisterType<IEnvironmentHelper, EnvironmentHelperWrapper>(new ContainerControlledLifetimeManager());
      // The push and pull synchronizers, the directory watcher and its handler are singletons, so
      // every consumer talks to the same running instance.
      Container.RegisterType<IPushSynchronizer, PushSynchronizer>(new ContainerControlledLifetimeManager());
      Container.RegisterType<IDirectoryChangeHandler, DirectoryChangeHandler>(new ContainerControlledLifetimeManager());
      Container.RegisterType<IDirectoryChangeWatcher, DirectoryChangeWatcher>(new ContainerControlledLifetimeManager());
      Container.RegisterType<IOverlayIconManager, OverlayIconManager>(new ContainerControlledLifetimeManager());
      Container.RegisterType<IPullSynchronizer, PullSynchronizer>(new ContainerControlledLifetimeManager());
      Container.RegisterType<INdContainerTreeManager, NdContainerTreeManager>(new ContainerControlledLifetimeManager());
      Container.RegisterType<IAlternateDataStreamManager, AlternateDataStreamManager>();
      Container.RegisterType<ILocalChangesTracker, LocalChangesTracker>();
      Container.RegisterType<IContainerIconManager, ContainerIconManager>();
      Container.RegisterType<ICacheManager, MemoryCacheManager>();
      Container.RegisterType<IPathHelper, PathHelper>(new ContainerControlledLifetimeManager());
      Container.RegisterType<IPathNormalizer, PathNormalizer>(new ContainerControlledLifetimeManager());
      Container.RegisterType<IEnvelopeIdToNdSyncContainerTypeConverter, EnvelopeIdToNdSyncContainerTypeConverter>(new ContainerControlledLifetimeManager());
      Container.RegisterType<IActionLogger, ActionLogger>();
      // PerResolveLifetimeManager reuses one RepositoryManager for all dependencies inside a
      // single Resolve call's object graph. A separate top-level Resolve call builds a new one.
      Container.RegisterType<IRepositoryManager, RepositoryManager>(new PerResolveLifetimeManager());
      Container.RegisterType<INotificationProvider, NotificationProvider>(new ContainerControlledLifetimeManager());
      Container.RegisterType<ITaskFactoryHelper, TaskFactoryHelper>(new ContainerControlledLifetimeManager());
      Container.RegisterType<ISynchronizationHelper, SynchronizationHelper>();
      Container.RegisterType<IChangeCommandsManager, ChangeCommandsManager>();
      Container.RegisterType<ISyncItemRestorer, SyncItemRestorer>();
      Container.RegisterType<ISyncItemRemover, SyncItemRemover>();
      Container.RegisterType<IPullActionFactory, PullActionFactory>(new ContainerControlledLifetimeManager());
      Container.RegisterType<IPushActionFactory, PushActionFactory>(new ContainerControlledLifetimeManager());
      Container.RegisterType<IDocumentCreationStrategyFactory, DocumentCreationStrategyFactory>(new ContainerControlledLifetimeManager());
      Container.RegisterType<ISynchronizedContentVerifier, SynchronizedContentVerifier>(new ContainerControlledLifetimeManager());
      Container.RegisterType<INdSyncContextMenuProvider, NdSyncContextMenuProvider>(new ContainerControlledLifetimeManager());
      Container.RegisterType<INdSyncContextMenuHandler, NdSyncContextMenuHandler>(new ContainerControlledLifetimeManager());
      Container.RegisterType<IUserSettingsAdapter, UserSettingsAdapter>(new ContainerControlledLifetimeManager());
      Container.RegisterType<ISynchronizationNotificationManager, SynchronizationNotificationManager>(new ContainerControlledLifetimeManager());
      Container.RegisterType<IAutoUpdateManager, MilaRixAutoUpdateManager>(new ContainerControlledLifetimeManager());
      Container.RegisterType<IInstallerAdapter, InstallerAdapter>(new ContainerControlledLifetimeManager());
      // Transient, so each consumer gets its own timer instance and no timer is shared between
      // components.
      Container.RegisterType<IThreadingTimer, ThreadingTimer>();
      Container.RegisterType<IAssemblyVersionProvider, AssemblyVersionProvider>();
      Container.RegisterType<IChangeListProvider, ChangeListProvider>();
      // The circuit-breaker services, from this line through CircuitBreakerAnalyzer, are mostly
      // singletons, so the activity, state and metadata they track are shared by every caller in
      // the container.
      Container.RegisterType<ICircuitBreakerManager, CircuitBreakerManager>(new ContainerControlledLifetimeManager());
      Container.RegisterType<ISuspiciousActivitiesManager, SuspiciousActivitiesManager>(new ContainerControlledLifetimeManager());
      Container.RegisterType<ICircuitBreakerMetadataProvider, CircuitBreakerMetadataProvider>(new ContainerControlledLifetimeManager());
      Container.RegisterType<ICircuitBreakerActivitiesManager, CircuitBreakerActivitiesManager>(new ContainerControlledLifetimeManager());
      Container.RegisterType<ICircuitBreakerStateManager, CircuitBreakerStateManager>(new ContainerControlledLifetimeManager());
      Container.RegisterType<ICircuitBreakerResolver, CircuitBreakerResolver>(new ContainerControlledLifetimeManager());
      // Open generic registration: Unity closes the mapping for each type argument requested. With
      // no lifetime manager, each resolve of a closed notifier creates a new instance.
      Container.RegisterType(typeof(ICircuitBreakerActivityChangeNotifier<>), typeof(CircuitBreakerActivityChangeNotifier<>));
      Container.RegisterType<ICircuitBreakerStatePersistence, CircuitBreakerStatePersistence>(new ContainerControlledLifetimeManager());
      Container.RegisterType<IFileSystemOperationHelper, FileSystemOperationHelper>(new ContainerControlledLifetimeManager());
      Container.RegisterType<IQuarantineFolderManager, QuarantineFolderManager>(new ContainerControlledLifetimeManager());
      Container.RegisterType<IQuarantineManager, QuarantineManager>(new ContainerControlledLifetimeManager());
      Container.RegisterType<INdSyncRegisteredFileSystemOperationsManager, NdSyncRegisteredFileSystemOperationsManager>(new ContainerControlledLifetimeManager());
      Container.RegisterType<ICircuitBreakerLogger, CircuitBreakerLogger>(new ContainerControlledLifetimeManager());
      Container.RegisterType<IActionLoggerHelper, ActionLoggerHelper>(new ContainerControlledLifetimeManager());
      Container.RegisterType<ICircuitBreakerSettingsAdapter, CircuitBreakerSettingsAdapter>(new ContainerControlledLifetimeManager());
      Container.RegisterType<ICircuitBreakerAnalyzer, CircuitBreakerAnalyzer>(new ContainerControlledLifetimeManager());
      Container.RegisterType<INdSyncReplicaManager, NdSyncReplicaManager>(new ContainerControlledLifetimeManager());
      Container.RegisterType<IContainersToSynchronizeManager, ContainersToSynchronizeManager>(new ContainerControlledLifetimeManager());
      Container.RegisterType<INdLinkProvider, NdLinkProvider>(new ContainerControlledLifetimeManager());
      Container.RegisterType<IPullProcessor, PullProcessor>(new ContainerControlledLifetimeManager());
      // PullProcessor is a singleton while PullActionsManager is transient. A singleton that takes
      // a transient dependency keeps the single instance created when the singleton was built, so
      // changing either lifetime changes sharing behavior.
      Container.RegisterType<IPullActionsManager, PullActionsManager>();

      // Transient factory: each consumer gets its own PullSyncStrategyFactory instance.
      Container.RegisterType<IPullSyncStrategyFactory, PullSyncStrategyFactory>();

      // The synchronization manager and the container lock provider are singletons. A lock
      // provider only coordinates callers that share it, so a transient lifetime here would give
      // each consumer its own, independent locks.
      Container.RegisterType<ISynchronizationManager, SynchronizationManager>(new ContainerControlledLifetimeManager());
      Container.RegisterType<IContainerLockProvider, ContainerLockProvider>(new ContainerControlledLifetimeManager());
      Container.RegisterType<IFileSystemSnapshotProvider, FileSystemSnapshotProvider>();
      Container.RegisterType<IStorageSnapshotProvider, StorageSnapshotProvider>(new ContainerControlledLifetimeManager());
      Container.RegisterType<IFileSystemSnapshotManager, FileSystemSnapshotManager>(new ContainerControlledLifetimeManager());
      Container.RegisterType<ISnapshotChangesDetector, SnapshotChangesDetector>(new ContainerControlledLifetimeManager());
      // Snapshot matching, consistency management and the consistency action factory are
      // transient, while the snapshot managers and the change detector are singletons; each
      // consumer of the transient types gets a fresh instance.
      Container.RegisterType<ISnapshotsMatcher, SnapshotsMatcher>();
      Container.RegisterType<IConsistencyManager, ConsistencyManager>();
      Container.RegisterType<IConsistencyActionFactory, ConsistencyActionFactory>();
      Container.RegisterType<IUserAgentProvider, NdSyncUserAgentProvider>();
      Container.RegisterType<IExceptionLogger, NdSyncExceptionLogger>();
      // PushActionsManager and PushProcessorProvider are shared singletons, while PushProcessor
      // and PushActionProcessor are transient, so each resolve of those two interfaces creates a
      // new object.
      Container.RegisterType<IPushActionsManager, PushActionsManager>(new ContainerControlledLifetimeManager());
      Container.RegisterType<IPushProcessor, PushProcessor>();
      Container.RegisterType<IPushProcessorProvider, PushProcessorProvider>(new ContainerControlledLifetimeManager());
      Container.RegisterType<IPushActionProcessor, PushActionProcessor>();
      Container.RegisterType<IPushActionTaskFactory, PushActionTaskFactory>(new ContainerControlledLifetimeManager());
      Container.RegisterType<INdSyncRootFolderLocationProvider, NdSyncRootFolderLocationProvider>();
      Container.RegisterType<IFileSystemChangeFactory, FileSystemChangeFactory>(new ContainerControlledLifetimeManager());
      Container.RegisterType<ILongPathExceptionHelper, LongPathExceptionHelper>(new ContainerControlledLifetimeManager());
      // Transient, so each consumer gets its own conflict solver instance.
      Container.RegisterType<IUpdateConflictSolver, UpdateConflictSolver>();
      Container.RegisterType<IOpenedDocumentsManager, OpenedDocumentsManager>(new ContainerControlledLifetimeManager());
      Container.RegisterType<IOpenedDocumentFactory, OpenedDocumentFactory>(new ContainerControlledLifetimeManager());
      Container.RegisterType<IPushActionsFilter, PushActionsFilter>(new ContainerControlledLifetimeManager());
      Container.RegisterType<IPushSyncResultProcessor, PushSyncResultProcessor>(new ContainerControlledLifetimeManager());
      Container.RegisterType<IAppDisplayVersionProvider, AppDisplayVersionProvider>(new ContainerControlledLifetimeManager());
      Container.RegisterType<IPullActionProcessor, PullActionProcessor>();
      Container.RegisterType<IAlternateDataStreamConsistencyManager, AlternateDataStreamConsistencyManager>();
      Container.RegisterType<ITempFileProvider, TempFileProvider>();
      // The storage locker and, further down, the client locker are singletons so that all callers
      // go through one locker instance.
      Container.RegisterType<INDSyncStorageLocker, NDSyncStorageLocker>(new ContainerControlledLifetimeManager());
      // Open generic registered as a singleton: Unity keeps one instance per closed type argument,
      // so two different type arguments produce two different factories.
      Container.RegisterType(typeof(ISynchronizationFactory<>), typeof(SynchronizationFactory<>), new ContainerControlledLifetimeManager());
      // Transient, so each resolve creates a new UnityContainerWrapper.
      Container.RegisterType<IInjectionContainer, UnityContainerWrapper>();
      // Unity fills an array dependency with every named registration of the element type, and
      // unnamed registrations are not included. Because the enumerable itself is a singleton, the
      // array is built on first resolve and reused afterwards, so handlers registered after that
      // point do not appear in it.
      Container.RegisterType<IEnumerable<IWebResponseHandler>, IWebResponseHandler[]>(new ContainerControlledLifetimeManager());
      // The name is what puts this handler into the IEnumerable<IWebResponseHandler> array mapped
      // above; registering it without a name would leave that array empty.
      Container.RegisterType<IWebResponseHandler, ConcreteEntity.WebResponseHandler>("LogWebResponseHandler", new ContainerControlledLifetimeManager());
      Container.RegisterType<IPushSynchronizerHelper, PushSynchronizerHelper>();
      Container.RegisterType<INDSyncClientLocker, NDSyncClientLocker>(new ContainerControlledLifetimeManager());
      // The multipart upload helper, the uploader factory, the storage service and the parallel
      // executor factory are singletons, shared by every upload that resolves them.
      Container.RegisterType<IMultipartDocumentUploadHelper, MultipartDocumentUploadHelper>(new ContainerControlledLifetimeManager());
      Container.RegisterType<IMultipartDocumentUploaderFactory, MultipartDocumentUploaderFactory>(new ContainerControlledLifetimeManager());
      Container.RegisterType<IDocumentUploaderStorageService, DocumentUploaderStorageService>(new ContainerControlledLifetimeManager());
      Container.RegisterType<IParallelExecutorFactory, ParallelExecutorFactory>(new ContainerControlledLifetimeManager());
      Container.RegisterType<IPartitionHelper, PartitionHelper>(new ContainerControlledLifetimeManager());
      // The upload lock manager is a singleton, so every upload that resolves it goes through the
      // same instance.
      Container.RegisterType<IUploadLockManager, UploadLockManager>(new ContainerControlledLifetimeManager());
      // This mapping applies container-wide: any constructor that asks for this ILogger interface
      // receives the DocumentUploaderLogger singleton.
      Container.RegisterType<ILogger, DocumentUploaderLogger>(new ContainerControlledLifetimeManager());
      Container.RegisterType<IChecksumProvider, ChecksumProvider>(new ContainerControlledLifetimeManager());
      // The cleanup service is a singleton like the other document uploader services registered
      // above.
      Container.RegisterType<IDocumentUploaderCleanupService, DocumentUploaderCleanupService>(new ContainerControlledLifetimeManager());
    }

    /// <summary>
    /// Static because it needs no instance state; it is called once per Initialize, before the
    /// cryptographer is registered.
    /// </summary>
    private static RefreshTokenCryptographer CreateRefreshTokenCryptographer()
    {
      var cryptographer = new RefreshTokenCryptographer();

      // The version string is four dot-separated numbers, such as 1.2.3.4. A new assembly version
      // therefore passes different entropy than the previous build did.
      string entropy = System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString();
      // The current Windows account's security identifier, a string starting with S-1-, so
      // different users on the same machine pass different salt values.
      string salt = WindowsIdentity.GetCurrent().User.Value;

      // Entropy and salt are set before the object is returned and registered, so no consumer ever
      // sees an uninitialized cryptographer.
      cryptographer.InitializeEntropyData(entropy, salt);

      return cryptographer;
    }
  }
}
