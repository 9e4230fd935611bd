/*
 * Provides one place to reach a set of per-entity repositories that all share a single LiteDB
 * connection. The constructor takes that connection from the connector and wraps each repository
 * in a Lazy factory. A repository is resolved from the injection container and bound to the shared
 * connection only when its property is first read. Because every repository and helper method uses
 * the same connection object, a transaction started by PerformInTransactionScope covers writes
 * made through any of them. Repositories must be first read before Dispose, because Dispose hands
 * the connection back to the connector and clears the field.
 */
using LiteDB;
using ZentaNor.Client.Dal.ConnectionManagement;
using ZentaNor.Client.Dal.ConnectionManagement.Interfaces;
using ZentaNor.Client.Dal.Entities;
using ZentaNor.Client.Dal.Repositories.Interfaces;
using ZentaNor.DocumentImport.DAL.Models;
using ZentaNor.IoC.Interfaces;
using System;
using System.Linq.Expressions;

namespace ZentaNor.Client.Dal
{
    /// <summary>
    /// Holds no entity data itself; it owns the connection handle for its lifetime and builds
    /// repositories on demand against that handle.
    /// </summary>
    public class UnitOfWork : IUnitOfWork
    {
        /// <summary>
        /// Read only inside the lazy factories, so a repository is never resolved for an entity
        /// whose property is never read.
        /// </summary>
        private readonly IInjectionContainer injectionContainer;
        /// <summary>
        /// Kept so that Dispose can return the connection through the same object that supplied it.
        /// </summary>
        private readonly IDataBaseConnector<ILiteDatabase> dataBaseConnector;

        /// <summary>
        /// Each Lazy field holds a factory rather than a repository. The default Lazy constructor
        /// is thread-safe, so concurrent first reads of one property still produce a single
        /// repository instance.
        /// </summary>
        private readonly Lazy<IDataBaseRepository<SettingInfoEntity>> settingsRepository;
        private readonly Lazy<IDataBaseRepository<UserInfoEntity>> usersRepository;
        private readonly Lazy<IDataBaseRepository<AnalyticsInfoEntity>> analyticsInfoRepository;
        private readonly Lazy<IDataBaseRepository<AuthenticationDataEntity>> authenticationDataRepository;
        private readonly Lazy<IDataBaseRepository<CustomProfileColumnEntity>> customProfileColumnRepository;
        private readonly Lazy<IDataBaseRepository<DialogViewOptionsEntity>> dialogsViewOptionsRepository;
        private readonly Lazy<IDataBaseRepository<ExtensibilityInfoEntity>> extensibilityInfoRepository;
        private readonly Lazy<IDataBaseRepository<TaskQueueEntity>> taskQueueRepository;
        private readonly Lazy<IDataBaseRepository<ExtensibilitySaveAsOperationResultEntity>> extensibilitySaveAsOperationResultRepository;
        private readonly Lazy<IDataBaseRepository<AdvancedSearchEntity>> advancedSearchRepository;
        private readonly Lazy<IDataBaseRepository<CheckedOutDocInfoEntity>> checkedOutDocumentsRepository;
        private readonly Lazy<IDataBaseRepository<OutlookItemLocationMetadataEntity>> outlookItemLocationsMetadataRepository;
        private readonly Lazy<IDataBaseRepository<SplunkLogEntity>> splunkLogRepository;
        private readonly Lazy<IDataBaseRepository<FailedSplunkLogEntity>> failedSplunkLogRepository;
        private readonly Lazy<IDataBaseRepository<DeletedDocumentEntity>> deletedDocumentsRepository;
        private readonly Lazy<IDataBaseRepository<CabinetTreeStateEntity>> cabinetsTreeStateRepository;
        private readonly Lazy<IDataBaseRepository<LocalCachedDocumentEntity>> localCachedDocumentsRepository;
        private readonly Lazy<IDataBaseRepository<PredictionLocalCachingSyncronizationEntity>> predictionLocalCachingSynchronizationRepository;
        private readonly Lazy<IDataBaseRepository<RecentLocationEntity>> recentLocationRepository;
        private readonly Lazy<IDataBaseRepository<CommonRecentLocationEntity>> commonRecentLocationsRepository;
        private readonly Lazy<IDataBaseRepository<SuggestedRecentLocationEntity>> suggestiveRecentLocationsRepository;
        private readonly Lazy<IDataBaseRepository<DocumentStatusEntity>> documentStatusesRepository;
        private readonly Lazy<IDataBaseRepository<DocumentVersionStatusEntity>> documentVersionStatusesRepository;
        private readonly Lazy<IDataBaseRepository<RecentProfileTemplateEntity>> recentProfileTemplateRepository;
        private readonly Lazy<IDataBaseRepository<RecentProfileAttributeEntity>> recentProfileAttributeRepository;
        private readonly Lazy<IDataBaseRepository<DocumentAttachmentEchoInfoEntity>> documentAttachmentEchoInfoRepository;
        private readonly Lazy<IDataBaseRepository<DocumentEchoInfoEntity>> documentEchoInfoRepository;
        private readonly Lazy<IDataBaseRepository<NdDocumentEchoInfoEntity>> ndDocumentEchoInfoRepository;
        private readonly Lazy<IDataBaseRepository<NdProfileAttributeEntity>> ndProfileAttributeRepository;
        private readonly Lazy<IDataBaseRepository<ImportedWebSitesInfoEntity>> importedWebSitesInfoRepository;
        private readonly Lazy<IDataBaseRepository<FolderViewDataEntity>> folderViewDataRepository;
        private readonly Lazy<IDataBaseRepository<MipPolicyInfoEntity>> mipPolicyInfoRepository;

        /// <summary>
        /// Shared by all repositories, the transaction method, the version accessors and
        /// EnsureIndex; it is set to null by Dispose.
        /// </summary>
        private ILiteDatabase connection;
        /// <summary>
        /// Guards Dispose so that the release path runs at most once.
        /// </summary>
        private bool disposed;

        public UnitOfWork(IDataBaseConnector<ILiteDatabase> dataBaseConnector, IInjectionContainer injectionContainer)
        {
            this.dataBaseConnector = dataBaseConnector;
            this.injectionContainer = injectionContainer;
            // Opened before the factories are built, but the factories read this field when they
            // run rather than when they are created. A repository first used after Dispose would
            // therefore be given null.
            connection = dataBaseConnector.GetConnection();

            // Creating these wrappers makes no container calls, so constructing a unit of work
            // stays cheap no matter how many repositories exist.
            settingsRepository = CreateLazyRepositoryInstance<SettingInfoEntity>();
            usersRepository = CreateLazyRepositoryInstance<UserInfoEntity>();
            analyticsInfoRepository = CreateLazyRepositoryInstance<AnalyticsInfoEntity>();
            authenticationDataRepository = CreateLazyRepositoryInstance<AuthenticationDataEntity>();
            customProfileColumnRepository = CreateLazyRepositoryInstance<CustomProfileColumnEntity>();
            dialogsViewOptionsRepository = CreateLazyRepositoryInstance<DialogViewOptionsEntity>();
            extensibilityInfoRepository = CreateLazyRepositoryInstance<ExtensibilityInfoEntity>();
            taskQueueRepository = CreateLazyRepositoryInstance<TaskQueueEntity>();
            extensibilitySaveAsOperationResultRepository = CreateLazyRepositoryInstance<ExtensibilitySaveAsOperationResultEntity>();
            advancedSearchRepository = CreateLazyRepositoryInstance<AdvancedSearchEntity>();
            checkedOutDocumentsRepository = CreateLazyRepositoryInstance<CheckedOutDocInfoEntity>();
            outlookItemLocationsMetadataRepository = CreateLazyRepositoryInstance<OutlookItemLocationMetadataEntity>();
            splunkLogRepository = CreateLazyRepositoryInstance<SplunkLogEntity>();
            failedSplunkLogRepository = CreateLazyRepositoryInstance<FailedSplunkLogEntity>();
            deletedDocumentsRepository = CreateLazyRepositoryInstance<DeletedDocumentEntity>();
            cabinetsTreeStateRepository = CreateLazyRepositoryInstance<CabinetTreeStateEntity>();
            localCachedDocumentsRepository = CreateLazyRepositoryInstance<LocalCachedDocumentEntity>();
            predictionLocalCachingSynchronizationRepository = CreateLazyRepositoryInstance<PredictionLocalCachingSyncronizationEntity>();
            recentLocationRepository = CreateLazyRepositoryInstance<RecentLocationEntity>();
            commonRecentLocationsRepository = CreateLazyRepositoryInstance<CommonRecentLocationEntity>();
            suggestiveRecentLocationsRepository = CreateLazyRepositoryInstance<SuggestedRecentLocationEntity>();
            documentStatusesRepository = CreateLazyRepositoryInstance<DocumentStatusEntity>();
            documentVersionStatusesRepository = CreateLazyRepositoryInstance<DocumentVersionStatusEntity>();
            recentProfileTemplateRepository = CreateLazyRepositoryInstance<RecentProfileTemplateEntity>();
            recentProfileAttributeRepository = CreateLazyRepositoryInstance<RecentProfileAttributeEntity>();
            documentAttachmentEchoInfoRepository = CreateLazyRepositoryInstance<DocumentAttachmentEchoInfoEntity>();
            documentEchoInfoRepository = CreateLazyRepositoryInstance<DocumentEchoInfoEntity>();
            ndDocumentEchoInfoRepository = CreateLazyRepositoryInstance<NdDocumentEchoInfoEntity>();
            ndProfileAttributeRepository = CreateLazyRepositoryInstance<NdProfileAttributeEntity>();
            importedWebSitesInfoRepository = CreateLazyRepositoryInstance<ImportedWebSitesInfoEntity>();
            folderViewDataRepository = CreateLazyRepositoryInstance<FolderViewDataEntity>();
            mipPolicyInfoRepository = CreateLazyRepositoryInstance<MipPolicyInfoEntity>();
        }

        /// <summary>
        /// The first read runs the factory, and every later read returns that same cached
        /// repository.
        /// </summary>
        public IDataBaseRepository<SettingInfoEntity> SettingsRepository => settingsRepository.Value;

        public IDataBaseRepository<UserInfoEntity> UsersRepository => usersRepository.Value;

        public IDataBaseRepository<AnalyticsInfoEntity> AnalyticsInfoRepository => analyticsInfoRepository.Value;

        public IDataBaseRepository<CustomProfileColumnEntity> CustomProfileColumnRepository => customProfileColumnRepository.Value;

        public IDataBaseRepository<DialogViewOptionsEntity> DialogsViewOptionsRepository => dialogsViewOptionsRepository.Value;

        public IDataBaseRepository<ExtensibilityInfoEntity> ExtensibilityInfoRepository => extensibilityInfoRepository.Value;

        public IDataBaseRepository<TaskQueueEntity> TaskQueueRepository => taskQueueRepository.Value;

        /// <summary>
        /// The property name and the field name differ in spelling, so searches for one will not
        /// find the other.
        /// </summary>
        public IDataBaseRepository<ExtensibilitySaveAsOperationResultEntity> ExtensibilitySaveAsOperationResulRepository => extensibilitySaveAsOperationResultRepository.Value;

        public IDataBaseRepository<CheckedOutDocInfoEntity> CheckedOutDocumentsRepository => checkedOutDocumentsRepository.Value;

        public IDataBaseRepository<AdvancedSearchEntity> AdvancedSearchRepository => advancedSearchRepository.Value;

        public IDataBaseRepository<OutlookItemLocationMetadataEntity> OutlookItemLocationsMetadataRepository => outlookItemLocationsMetadataRepository.Value;

        public IDataBaseRepository<SplunkLogEntity> SplunkLogRepository => splunkLogRepository.Value;

        public IDataBaseRepository<FailedSplunkLogEntity> FailedSplunkLogRepository => failedSplunkLogRepository.Value;

        public IDataBaseRepository<DeletedDocumentEntity> DeletedDocumentsRepository => deletedDocumentsRepository.Value;

        public IDataBaseRepository<CabinetTreeStateEntity> CabinetsTreeStateRepository => cabinetsTreeStateRepository.Value;

        public IDataBaseRepository<LocalCachedDocumentEntity> LocalCachedDocumentsRepository => localCachedDocumentsRepository.Value;

        public IDataBaseRepository<PredictionLocalCachingSyncronizationEntity> PredictionLocalCachingSynchronizationRepository => predictionLocalCachingSynchronizationRepository.Value;

        public IDataBaseRepository<RecentLocationEntity> RecentLocationRepository => recentLocationRepository.Value;

        public IDataBaseRepository<CommonRecentLocationEntity> CommonRecentLocationsRepository => commonRecentLocationsRepository.Value;

        public IDataBaseRepository<SuggestedRecentLocationEntity> SuggestedRecentLocationsRepository => suggestiveRecentLocationsRepository.Value;

        public IDataBaseRepository<DocumentStatusEntity> DocumentStatusesRepository => documentStatusesRepository.Value;

        public IDataBaseRepository<DocumentVersionStatusEntity> DocumentVersionStatusesRepository => documentVersionStatusesRepository.Value;

        public IDataBaseRepository<AuthenticationDataEntity> AuthenticationDataRepository => authenticationDataRepository.Value;

        public IDataBaseRepository<RecentProfileTemplateEntity> RecentProfileTemplateRepository => recentProfileTemplateRepository.Value;

        public IDataBaseRepository<RecentProfileAttributeEntity> RecentProfileAttributeRepository => recentProfileAttributeRepository.Value;

        public IDataBaseRepository<DocumentAttachmentEchoInfoEntity> DocumentAttachmentEchoInfoRepository => documentAttachmentEchoInfoRepository.Value;

        public IDataBaseRepository<DocumentEchoInfoEntity> DocumentEchoInfoRepository => documentEchoInfoRepository.Value;

        public IDataBaseRepository<NdDocumentEchoInfoEntity> NdDocumentEchoInfoRepository => ndDocumentEchoInfoRepository.Value;

        public IDataBaseRepository<NdProfileAttributeEntity> NdProfileAttributeRepository => ndProfileAttributeRepository.Value;

        public IDataBaseRepository<ImportedWebSitesInfoEntity> ImportedWebSitesInfoRepository => importedWebSitesInfoRepository.Value;

        public IDataBaseRepository<FolderViewDataEntity> FolderViewDataRepository => folderViewDataRepository.Value;

        public IDataBaseRepository<MipPolicyInfoEntity> MipPolicyInfoRepository => mipPolicyInfoRepository.Value;

        /// <summary>
        /// Runs the action inside a transaction on the shared connection and commits only if the
        /// action returns normally. For example, if the action inserts into SettingsRepository and
        /// then throws, the rollback also undoes that insert, because both use this connection.
        /// </summary>
        public void PerformInTransactionScope(Action action)
        {
            try
            {
                connection.BeginTrans();
                // Repositories first touched inside the action are created here and bound to the
                // same connection, so their writes also join the open transaction.
                action();
                connection.Commit();
            }
            catch
            {
                // The catch has no exception filter, so any exception type triggers the rollback,
                // including one thrown by Commit itself.
                connection.Rollback();
                // A bare throw rethrows the original exception with its stack trace, so callers
                // see the real failure rather than a wrapper.
                throw;
            }
        }

        /// <summary>
        /// Reads LiteDB's user-defined integer version, which is stored in the database file and so
        /// persists between sessions.
        /// </summary>
        public int GetDbVersion()
        {
            return connection.UserVersion;
        }

        public void SetDbVersion(int version)
        {
            // The assignment goes straight to the open database and does not wait for
            // PerformInTransactionScope.
            connection.UserVersion = version;
        }

        /// <summary>
        /// Opens the named collection with Guid auto-ids, so documents inserted without an id
        /// receive a generated Guid. It then creates an index on the selected member if none
        /// exists. Passing unique as true makes later inserts or updates that repeat an existing
        /// key fail.
        /// </summary>
        public void EnsureIndex<T, TK>(string collectionName, Expression<Func<T, TK>> keySelector, bool unique = false)
        {
            // The collection is addressed by the given name, not derived from T, so the name must
            // match the one the matching repository uses for the index to apply to its data.
            connection.GetCollection<T>(collectionName, BsonAutoId.Guid).EnsureIndex(keySelector, unique);
        }

        /// <summary>
        /// Returns the very instance the repositories use, so operations made through it take part
        /// in any transaction that is open on this unit of work.
        /// </summary>
        public ILiteDatabase GetLiteDatabase()
        {
            return connection;
        }

        /// <summary>
        /// Builds the deferred factory shared by every repository field; the class constraint
        /// matches the one required by the repository interface parameter.
        /// </summary>
        private Lazy<IDataBaseRepository<TEntity>> CreateLazyRepositoryInstance<TEntity>() where TEntity : class
        {
            return new Lazy<IDataBaseRepository<TEntity>>(() =>
            {
                // Whether this returns a fresh or shared instance depends on the container
                // registration; this unit of work caches whatever comes back.
                var repository = injectionContainer.Resolve<IDataBaseRepository<TEntity>>();
                // Binds the repository to this unit of work's connection, which ties its reads and
                // writes to the same database and transaction scope.
                repository.InitializeDataBaseConnection(connection);
                return repository;
            });
        }
        #region IDisposable Members

        /// <summary>
        /// Releases only the managed connection; no unmanaged resources are held, so the false
        /// branch does nothing beyond setting the flag.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    // The connector decides whether releasing actually closes the connection; this
                    // class only reports that it is finished with it.
                    dataBaseConnector.ReleaseConnectionIfNeeded(connection);
                    // Cleared so that later use of this unit of work fails rather than reaching a
                    // connection the connector may have closed.
                    connection = null;
                }
            }
            // Set outside the outer check, so repeated Dispose calls leave the flag true and skip
            // the release.
            disposed = true;
        }
        public void Dispose()
        {

            Dispose(true);
            // Tells the runtime that no finalizer work remains for this object once it has been
            // explicitly disposed.
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
