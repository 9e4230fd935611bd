/*
 * Declares one unit of work over the local LiteDB database. It exposes a repository for each
 * collection, and all of them read and write through the unit's connection. Alongside these it
 * offers transactions, a stored integer version, index creation and raw database access. It is
 * disposable, and disposing it ends the unit of work. The migrator is typed over this interface.
 */
using System;
using System.Linq.Expressions;
using LiteDB;
using ZentaNor.Client.Dal.Entities;
using ZentaNor.Client.Dal.Repositories.Interfaces;
using ZentaNor.DocumentImport.DAL.Models;

namespace ZentaNor.Client.Dal
{
    /// <summary>
    /// One connection to the local database and the repositories of its collections
    /// </summary>
    public interface IUnitOfWork : IDisposable
    {
        IDataBaseRepository<SettingInfoEntity> SettingsRepository { get; }

        IDataBaseRepository<UserInfoEntity> UsersRepository { get; }

        IDataBaseRepository<AnalyticsInfoEntity> AnalyticsInfoRepository { get; }

        IDataBaseRepository<CustomProfileColumnEntity> CustomProfileColumnRepository { get; }

        IDataBaseRepository<DialogViewOptionsEntity> DialogsViewOptionsRepository { get; }

        IDataBaseRepository<ExtensibilityInfoEntity> ExtensibilityInfoRepository { get; }

        IDataBaseRepository<TaskQueueEntity> TaskQueueRepository { get; }

        IDataBaseRepository<ExtensibilitySaveAsOperationResultEntity> ExtensibilitySaveAsOperationResulRepository { get; }

        IDataBaseRepository<CheckedOutDocInfoEntity> CheckedOutDocumentsRepository { get; }

        IDataBaseRepository<AdvancedSearchEntity> AdvancedSearchRepository { get; }

        IDataBaseRepository<OutlookItemLocationMetadataEntity> OutlookItemLocationsMetadataRepository { get; }

        /// <summary>
        /// Unlike the others, this repository's entity type comes from the document import models
        /// namespace, not from this assembly's Entities.
        /// </summary>
        IDataBaseRepository<SplunkLogEntity> SplunkLogRepository { get; }

        IDataBaseRepository<FailedSplunkLogEntity> FailedSplunkLogRepository { get; }

        IDataBaseRepository<DeletedDocumentEntity> DeletedDocumentsRepository { get; }

        IDataBaseRepository<CabinetTreeStateEntity> CabinetsTreeStateRepository { get; }

        IDataBaseRepository<LocalCachedDocumentEntity> LocalCachedDocumentsRepository { get; }

        IDataBaseRepository<PredictionLocalCachingSyncronizationEntity> PredictionLocalCachingSynchronizationRepository { get; }

        IDataBaseRepository<RecentLocationEntity> RecentLocationRepository { get; }

        IDataBaseRepository<CommonRecentLocationEntity> CommonRecentLocationsRepository { get; }

        IDataBaseRepository<SuggestedRecentLocationEntity> SuggestedRecentLocationsRepository { get; }

        IDataBaseRepository<DocumentStatusEntity> DocumentStatusesRepository { get; }

        IDataBaseRepository<DocumentVersionStatusEntity> DocumentVersionStatusesRepository { get; }

        IDataBaseRepository<AuthenticationDataEntity> AuthenticationDataRepository { get; }

        IDataBaseRepository<RecentProfileTemplateEntity> RecentProfileTemplateRepository { get; }

        IDataBaseRepository<RecentProfileAttributeEntity> RecentProfileAttributeRepository { get; }

        IDataBaseRepository<DocumentAttachmentEchoInfoEntity> DocumentAttachmentEchoInfoRepository { get; }

        IDataBaseRepository<DocumentEchoInfoEntity> DocumentEchoInfoRepository { get; }

        IDataBaseRepository<NdDocumentEchoInfoEntity> NdDocumentEchoInfoRepository { get; }

        IDataBaseRepository<NdProfileAttributeEntity> NdProfileAttributeRepository { get; }

        IDataBaseRepository<ImportedWebSitesInfoEntity> ImportedWebSitesInfoRepository { get; }

        IDataBaseRepository<FolderViewDataEntity> FolderViewDataRepository { get; }

        IDataBaseRepository<MipPolicyInfoEntity> MipPolicyInfoRepository { get; }

        /// <summary>
        /// This runs the action within a transaction scope of this unit of work, so repository
        /// calls made inside the action belong to that scope.
        /// </summary>
        void PerformInTransactionScope(Action action);

        /// <summary>
        /// This reads an integer version that is stored with the database itself.
        /// </summary>
        int GetDbVersion();

        /// <summary>
        /// This writes that stored version, which the next GetDbVersion call reads back.
        /// </summary>
        void SetDbVersion(int version);

        /// <summary>
        /// This creates an index on the selected member of the named collection if the index is
        /// missing. With unique set, a duplicate key fails the write; for example, passing e =&gt;
        /// e.Email for UserInfoEntity indexes emails.
        /// </summary>
        void EnsureIndex<T, TK>(string collectionName, Expression<Func<T, TK>> keySelector, bool unique = false);

        /// <summary>
        /// This gives direct access to the database for work that the repositories do not cover.
        /// </summary>
        ILiteDatabase GetLiteDatabase();
    }
}
