/*
 * Sets up the client's local database for tests. LocalDatabase makes a fresh temporary folder and
 * points the shared database-folder setting at it. It then passes DalLines and any extra modules
 * to ModulesBuilder, which gathers them into one container. DalLines repeats the data-layer
 * registrations, using a cryptographer made by CreateCryptographer. Dispose closes the LiteDB
 * connection held by the container, disposes the container and then removes the folder.
 * RecordingExceptionLogger runs each delegate directly and keeps every exception it is handed, so
 * tests can assert on what was logged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LiteDB;
using SimpleInjector;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Dal;
using ZentaNor.Client.Dal.ConnectionManagement;
using ZentaNor.Client.Dal.ConnectionManagement.Interfaces;
using ZentaNor.Client.Dal.Entities;
using ZentaNor.Client.Dal.Repositories;
using ZentaNor.Client.Dal.Repositories.Interfaces;
using ZentaNor.Client.Dal.Security;
using ZentaNor.IoC.Interfaces;
using ZentaNor.IoC.SimpleInjector;
using ClientSettings = ZentaNor.Client.Properties.Settings;
using Settings = ZentaNor.Client.Common.Properties.Settings;

namespace ZentaNor.Tests.ClientCore
{
    // A container of the modules given, as the programs' container builders make theirs.
    internal class ModulesBuilder : InjectionContainerBuilderBase
    {
        /// <summary>
        /// Each builder starts from a new container from ContainerFactory, so two LocalDatabase
        /// instances never share registrations.
        /// </summary>
        public ModulesBuilder(params IModule[] modules) : base(ContainerFactory.CreateContainer(), new RegistrationsComparer())
        {
            // The modules keep the order they were given, so DalLines, which LocalDatabase always
            // puts first, is added before any caller's modules.
            Modules.AddRange(modules);
        }
    }

    // The client's local database as DalModule registers it, on a password-protected LiteDB file in a folder
    // of its own; the modules given join it in one container.
    public sealed class LocalDatabase : IDisposable
    {
        // The database folder is a setting of the whole client: the tests that use it run one after the other.
        public const string Collection = "Local database";

        // DalModule's lines: DalModule makes its refresh-token cryptographer from WindowsIdentity.User, which Mono does not implement.
        internal class DalLines : BaseSimpleInjectorModule
        {
            /// <summary>
            /// Adds no state of its own; the factory goes to the base class and is used through
            /// RegistrationsFactory.
            /// </summary>
            public DalLines(ISimpleInjectorRegistrationFactory factory) : base(factory)
            {
            }

            /// <summary>
            /// The list is built each time this is called, and each call creates a new
            /// cryptographer through CreateCryptographer. IUnitOfWork is transient while the
            /// adapters are singletons. The repositories take the factory's default lifestyle.
            /// ConnectionSettings is built from the settings objects, so it sees the folder path
            /// that the constructor assigned earlier.
            /// </summary>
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

        /// <summary>
        /// With no modules, the container holds only DalLines; ClientHost passes its own modules
        /// here to get one combined container.
        /// </summary>
        public LocalDatabase(params IModule[] modules)
        {
            // The "N" format gives 32 hex digits without hyphens, so every instance gets its own
            // folder under the temp path.
            Folder = Path.Combine(Path.GetTempPath(), "ZentaNor.ClientCore." + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            // This assignment must come before the container is built, because the connection
            // settings are created from Settings.Default. Since the setting is global, a second
            // instance re-points it for every user of the first.
            Settings.Default.DataBaseFolderPath = Folder;
            // DalLines is placed first and the caller's modules are appended after it, then
            // everything is built in one InitializeContainer call.
            Container = new ModulesBuilder(new IModule[] { new DalLines(new SimpleInjectorRegistrationFactory()) }.Concat(modules).ToArray())
                .InitializeContainer();
        }

        /// <summary>
        /// Also used by ClientHost as the echoing's work folder, so echo files and the database
        /// share one temporary directory.
        /// </summary>
        public string Folder { get; }

        public IInjectionContainer Container { get; }

        /// <summary>
        /// Builds the cryptographer that DalLines registers and that tests can pass straight to
        /// AuthenticationStorageAdapter. Each call returns a new instance initialized with the same
        /// two fixed values, so tokens saved by one can be read by another.
        /// </summary>
        public static RefreshTokenCryptographer CreateCryptographer()
        {
            var cryptographer = new RefreshTokenCryptographer();
            cryptographer.InitializeEntropyData("1.0.0.0", "S-1-5-21-test");
            return cryptographer;
        }

        /// <summary>
        /// The order matters: the connection is closed before the container is disposed, and the
        /// container before the folder is deleted.
        /// </summary>
        public void Dispose()
        {
            // Resolving the singleton connector returns the connection the repositories used;
            // disposing it releases the database file before the folder is removed.
            Container.Resolve<IDataBaseConnector<ILiteDatabase>>().GetConnection().Dispose();
            Container.Dispose();
            // Only IOException is caught, so a leftover folder does not fail the test; any other
            // exception from Directory.Delete still propagates.
            try
            {
                Directory.Delete(Folder, true);
            }
            catch (IOException)
            {
            }
        }
    }

    // Collects what the client would log, so that a test sees an exception that the code under test swallowed.
    public class RecordingExceptionLogger : IExceptionLogger
    {
        /// <summary>
        /// Filled by both Handle and Log, in call order; nothing ever removes entries.
        /// </summary>
        public List<Exception> Logged { get; } = new List<Exception>();

        /// <summary>
        /// None of the Process overloads catch anything or call onException, so an exception from
        /// the delegate reaches the test directly rather than being recorded.
        /// </summary>
        public void Process(Action action) => action();
        public void Process(Action action, Action onException) => action();
        public T Process<T>(Func<T> func) => func();
        public T Process<T>(Func<T> func, Func<T> onException) => func();
        /// <summary>
        /// Handle and Log both only record; the two Splunk flags on Log are ignored.
        /// </summary>
        public void Handle(Exception e) => Logged.Add(e);
        public void Log(Exception e, bool tryPublishToSplunk = true, bool forcePublishToSplunkIgnoreSettings = false) => Logged.Add(e);
    }
}
