/*
 * Stores and reads one user's interface and search preferences in a local store, resolving a fresh
 * unit of work from the injection container in each call and disposing it when that call returns.
 * Preferences live in three shapes. Fields on the current user's info entity hold the sort scope
 * and navigation location. Per-user, per-cabinet records hold the recent profile template and the
 * last advanced search. JSON blobs in the dialog view options repository are keyed by a setting
 * name. Document import preferences share one blob, so each of their setters reads the whole
 * object, changes one field and writes it all back.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using DecoratorAddin.Decorators;
using LiteDB;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Common.Properties;
using ZentaNor.Client.Dal.Entities;
using ZentaNor.Client.Dal.Helpers;
using ZentaNor.Decorators.Contract;
using ZentaNor.IoC.Interfaces;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;

#endregion

namespace ZentaNor.Client.Dal
{
    public class UserSettingsAdapter : UserAdapterBase, IUserSettingsAdapter
    {
        #region Fields

        /// <summary>
        /// Keys into the dialog view options repository. They share that key space with the
        /// viewTypeName given to SaveDialogViewProperties, so a view type name equal to one of
        /// these strings addresses the same record.
        /// </summary>
        private const string ActivityCenterViewOptionsName = "ActivityCenterViewOptions";
        private const string MultipleContainerSelectionDialogOptionsName = "MultipleContainerSelectionDialog";
        private const string OutlookDocumentsListPanelOptionsName = "OutlookDocumentsList";
        /// <summary>
        /// The stored key is this exact string. Changing it would leave document import settings
        /// that are already saved unreachable.
        /// </summary>
        private const string DocumentImportOptionsName = "DocumetImport";

        /// <summary>
        /// Resolves a new IUnitOfWork per operation; the adapter never keeps a unit of work between
        /// calls.
        /// </summary>
        private readonly IInjectionContainer simpleInjectionContainer;

        #endregion

        #region Ctors

        public UserSettingsAdapter(IZentaNorAdapter zentaNorAdapter, IInjectionContainer simpleInjectionContainer) :
            base(zentaNorAdapter)
        {
            this.simpleInjectionContainer = simpleInjectionContainer;
        }

        #endregion

        #region Methods

        #region UserSettingsAdapter

        public OperationResult SetUserDefaultSortScope(bool useSortByKey)
        {
            // The using declaration keeps the unit of work alive until the method returns, so all
            // repository work in the chain has to happen inside this method.
            using var unitOfWork = simpleInjectionContainer.Resolve<IUnitOfWork>();
            // The current user id is handed through OperationResult.ContinueWith to load the user
            // info entity, which the last step then edits.
            return GetCurrentUserId(unitOfWork)
                .ContinueWith(id => GetUserInfoEntity(unitOfWork, id))
                .ContinueWith(info =>
                              {
                                  info.IsDefaultSortByKey = useSortByKey;
                                  // Update writes back the whole user info entity, carrying the
                                  // one changed flag with it.
                                  unitOfWork.UsersRepository.Update(info);
                              });
        }

        public OperationResult<bool> IsDefaultSortByKey()
        {
            using var unitOfWork = simpleInjectionContainer.Resolve<IUnitOfWork>();
            return GetCurrentUserId(unitOfWork)
                    .ContinueWith(id => GetUserInfoEntity(unitOfWork, id))
                    .ContinueWith(info => info.IsDefaultSortByKey.ToOperationResult());
        }

        public void SaveRecentProfileTemplate(NdProfileTemplate profileTemplate, string cabinetId)
        {
            using var unitOfWork = simpleInjectionContainer.Resolve<IUnitOfWork>();
            var userIdOperation = GetCurrentUserId(unitOfWork);

            // When there is no current user id, the template is dropped silently and nothing is
            // written.
            if (!userIdOperation.HasResult)
            {
                return;
            }

            // Include loads the attribute rows together with the template. The lookup is by
            // cabinet and user, so the first record for that pair is the one that gets replaced.
            var profileTemplateEntity = unitOfWork.RecentProfileTemplateRepository.Include(i => i.ProfileAttributes)
                                                  .GetFirstOrDefault(x => x.Cabinet == cabinetId && x.UserId == userIdOperation.Result);

            if (profileTemplateEntity == null)
            {
                // With no stored record and an empty attribute list, nothing is created.
                if (profileTemplate.Attributes.Any())
                {
                    // Passes Guid.Empty as the id for the new template record.
                    profileTemplateEntity = NdProfileTemplateToProfileTemplateEntity(userIdOperation.Result, profileTemplate, cabinetId, Guid.Empty);
                    // Both inserts run in one transaction scope, with the attribute rows written
                    // before the template that lists them.
                    unitOfWork.PerformInTransactionScope(() =>
                    {
                        unitOfWork.RecentProfileAttributeRepository.InsertMany(profileTemplateEntity.ProfileAttributes);
                        unitOfWork.RecentProfileTemplateRepository.Insert(profileTemplateEntity);
                    });
                }

                return;
            }

            // Replaces an existing record. All old attribute rows are deleted, and the entity is
            // rebuilt with the stored Id so that Update overwrites the same record. Unlike the
            // creation path, an empty attribute list is still saved here, which leaves a template
            // with no attributes.
            unitOfWork.PerformInTransactionScope(() =>
            {
                // The ?. skips deletion when the attribute collection is null. ToList takes a copy
                // before rows are deleted.
                profileTemplateEntity.ProfileAttributes?.ToList().ForEach(attr => unitOfWork.RecentProfileAttributeRepository.Delete(attr.Id));

                profileTemplateEntity = NdProfileTemplateToProfileTemplateEntity(userIdOperation.Result, profileTemplate, cabinetId, profileTemplateEntity.Id);
                unitOfWork.RecentProfileAttributeRepository.InsertMany(profileTemplateEntity.ProfileAttributes);
                unitOfWork.RecentProfileTemplateRepository.Update(profileTemplateEntity);
            });
        }

        public OperationResult<NdProfileTemplate> GetRecentProfileTemplate(string cabinetId)
        {
            using var unitOfWork = simpleInjectionContainer.Resolve<IUnitOfWork>();
            // Reads the recent template for this user and cabinet. The converter yields null when
            // no record exists.
            var recentProfileTemplate = GetCurrentUserId(unitOfWork).ContinueWith(userId =>
            {
                var recentProfileEntity = unitOfWork.RecentProfileTemplateRepository.Include(i => i.ProfileAttributes)
                    .GetFirstOrDefault(i => i.Cabinet == cabinetId && i.UserId == userId);

                return ProfileTemplateEntityToNdProfileTemplate(recentProfileEntity).ToOperationResult();
            });

            // Any null Result falls through to an empty template, so callers always get a template
            // object with the recent-template name.
            if (recentProfileTemplate.Result != null)
            {
                // The entity stores no name, so the display name from resources is set on every
                // read.
                recentProfileTemplate.Result.Name = Resources.RecentProfileTemplateName;
                return recentProfileTemplate;
            }

            return new NdProfileTemplate
            {
                Name = Resources.RecentProfileTemplateName,
                Attributes = new List<NdDocumentAttribute>()
            }.ToOperationResult();
        }

        public void SaveDialogViewProperties(string viewTypeName, DialogVisualParameters dialogVisualParameters)
        {
            SaveDialogViewOptions(viewTypeName, dialogVisualParameters);
        }

        public DialogVisualParameters LoadDialogViewProperties(string viewTypeName)
        {
            return GetDialogViewOptions<DialogVisualParameters>(viewTypeName);
        }

        public OperationResult<AdvancedSearchParameters> LoadAdvancedSearchProperties(string cabinetId)
        {
            using var unitOfWork = simpleInjectionContainer.Resolve<IUnitOfWork>();
            // When no record exists, a null LastSearch is passed to JsonToOptions for
            // deserialisation.
            return GetCurrentUserId(unitOfWork).ContinueWith(userId =>
            {
                var advancedSearchEntity = unitOfWork.AdvancedSearchRepository.GetFirstOrDefault(i => i.UserId == userId && i.ContainerId == cabinetId);
                return JsonHelper.JsonToOptions<AdvancedSearchParameters>(advancedSearchEntity?.LastSearch);
            });
        }

        public void SaveAdvancedSearchProperties(string cabinetId, AdvancedSearchParameters advancedSearchParameters)
        {
            // Arguments are checked before a unit of work is resolved.
            Guard.NotNullOrEmpty(() => cabinetId, cabinetId);
            Guard.ArgumentNotNull(() => advancedSearchParameters, advancedSearchParameters);

            using var unitOfWork = simpleInjectionContainer.Resolve<IUnitOfWork>();
            GetCurrentUserId(unitOfWork).ContinueWith(userId =>
            {
                var entityForSaving = new AdvancedSearchEntity
                {
                    UserId = userId,
                    ContainerId = cabinetId,
                    LastSearch = JsonHelper.OptionsToJson(advancedSearchParameters)
                };
                // The predicate finds the existing record for this user and cabinet. The callback
                // copies its Id onto the new entity, so the upsert replaces that record instead of
                // adding a second one.
                unitOfWork.AdvancedSearchRepository.Upsert(entityForSaving,
                                                           i => i.UserId == userId && i.ContainerId == cabinetId,
                                                           existingEntity => entityForSaving.Id = existingEntity.Id);
            });
        }

        public void SetDefaultNavigationLocation(string navigationLocation)
        {
            using var unitOfWork = simpleInjectionContainer.Resolve<IUnitOfWork>();
            // The OperationResult is discarded, so a missing user or entity is not reported to the
            // caller.
            GetCurrentUserId(unitOfWork)
                .ContinueWith(id => GetUserInfoEntity(unitOfWork, id))
                .ContinueWith(info =>
                              {
                                  info.DefaultNavigationLocation = navigationLocation;
                                  unitOfWork.UsersRepository.Update(info);
                              });
        }

        public OperationResult<string> GetDefaultNavigationLocation()
        {
            using var unitOfWork = simpleInjectionContainer.Resolve<IUnitOfWork>();
            // Yields the stored navigation location of the current user through the same id, then
            // user info chain as the setters.
            return GetCurrentUserId(unitOfWork)
                .ContinueWith(id => GetUserInfoEntity(unitOfWork, id))
                .ContinueWith(info => info.DefaultNavigationLocation);
        }

        /// <summary>
        /// Uses the userId argument rather than the current user. GetCustomUserColumns reads the
        /// record back with GetById(userId), so the user id acts as the record key and each save
        /// replaces the whole column list.
        /// </summary>
        public void SaveCustomUserColumns(string userId, IEnumerable<CustomProfileColumnInfo> columns)
        {
            using var unitOfWork = simpleInjectionContainer.Resolve<IUnitOfWork>();

            unitOfWork.CustomProfileColumnRepository.Upsert(new CustomProfileColumnEntity
            {
                UserId = userId,
                Value = JsonHelper.OptionsToJson(columns)
            });
        }

        public List<CustomProfileColumnInfo> GetCustomUserColumns(string userId)
        {
            using var unitOfWork = simpleInjectionContainer.Resolve<IUnitOfWork>();
            // Returns an empty list, not null, when no record exists or the stored JSON
            // deserialises to null.
            return JsonHelper.JsonToOptions<List<CustomProfileColumnInfo>>(unitOfWork.CustomProfileColumnRepository.GetById(userId)?.Value)
                   ?? new List<CustomProfileColumnInfo>();
        }

        public void SaveActivityCenterViewProperties(ActivityCenterVisualParameters activityCenterVisualParameters)
        {
            SaveDialogViewOptions(ActivityCenterViewOptionsName, activityCenterVisualParameters);
        }

        public ActivityCenterVisualParameters LoadActivityCenterViewProperties()
        {
            return GetDialogViewOptions<ActivityCenterVisualParameters>(ActivityCenterViewOptionsName);
        }

        public void SaveMultipleContainerSelectionViewProperties(MultipleContainerSelectionDialogVisualParameters param)
        {
            SaveDialogViewOptions(MultipleContainerSelectionDialogOptionsName, param);
        }

        public MultipleContainerSelectionDialogVisualParameters LoadMultipleContainerSelectionDialogViewProperties()
        {
            return GetDialogViewOptions<MultipleContainerSelectionDialogVisualParameters>(MultipleContainerSelectionDialogOptionsName);
        }

        public OutlookDocumentListPanelVisualParameters LoadOutlookDocumentListProperties()
        {
            return GetDialogViewOptions<OutlookDocumentListPanelVisualParameters>(OutlookDocumentsListPanelOptionsName);
        }

        public void SaveOutlookDocumentListProperties(OutlookDocumentListPanelVisualParameters param)
        {
            SaveDialogViewOptions(OutlookDocumentsListPanelOptionsName, param);
        }

        public void SaveSelectedDocumentImportMode(DocumentImportMode documentImportMode)
        {
            // Reads the whole document import blob and changes only the mode. For example, a
            // stored session id and DeleteEmptiedFolders = true remain unchanged when the mode is
            // saved.
            var documentImportOptions = GetDialogViewOptions<DocumentImportVisualParameters>(DocumentImportOptionsName)
                                        ?? new DocumentImportVisualParameters();
            documentImportOptions.DocumentImportMode = documentImportMode;
            SaveDialogViewOptions(DocumentImportOptionsName, documentImportOptions);
        }

        public DocumentImportMode GetSelectedDocumentImportMode()
        {
            var documentImportOptions = GetDialogViewOptions<DocumentImportVisualParameters>(DocumentImportOptionsName);

            // Falls back to Move when nothing has been stored yet.
            return documentImportOptions?.DocumentImportMode ?? DocumentImportMode.Move;
        }

        public void SaveDocumentImportEditingSessionId(Guid? sessionId)
        {
            // Same read, modify and write pattern as the import mode. Passing null clears the
            // stored session id and keeps the other fields.
            var documentImportOptions = GetDialogViewOptions<DocumentImportVisualParameters>(DocumentImportOptionsName)
                                        ?? new DocumentImportVisualParameters();
            documentImportOptions.EditingDocumentImportSessionId = sessionId;
            SaveDialogViewOptions(DocumentImportOptionsName, documentImportOptions);
        }

        public Guid? GetDocumentImportEditingSessionId()
        {
            var documentImportOptions = GetDialogViewOptions<DocumentImportVisualParameters>(DocumentImportOptionsName);

            // Null both when no blob exists and when the session id was cleared.
            return documentImportOptions?.EditingDocumentImportSessionId;
        }

        public void SaveDeleteEmptiedFolders(bool deleteEmptiedFolders)
        {
            var documentImportOptions = GetDialogViewOptions<DocumentImportVisualParameters>(DocumentImportOptionsName)
                                        ?? new DocumentImportVisualParameters();
            // Overwrites only the folder flag and keeps the stored mode and session id.
            documentImportOptions.DeleteEmptiedFolders = deleteEmptiedFolders;
            SaveDialogViewOptions(DocumentImportOptionsName, documentImportOptions);
        }

        public bool GetDeleteEmptiedFolders()
        {
            var documentImportOptions = GetDialogViewOptions<DocumentImportVisualParameters>(DocumentImportOptionsName);

            // Defaults to false when no document import settings exist.
            return documentImportOptions?.DeleteEmptiedFolders ?? false;
        }

        /// <summary>
        /// Upserts one record whose Setting is the key later used by GetById in
        /// GetDialogViewOptions. The whole value is serialised to JSON, so each save replaces
        /// everything previously stored under that name.
        /// </summary>
        private void SaveDialogViewOptions<T>(string windowTypeName, T viewOptions)
        {
            using var unitOfWork = simpleInjectionContainer.Resolve<IUnitOfWork>();
            unitOfWork.DialogsViewOptionsRepository.Upsert(new DialogViewOptionsEntity
            {
                Setting = windowTypeName,
                Value = JsonHelper.OptionsToJson(viewOptions)
            });
        }

        /// <summary>
        /// T has to match the type that was saved under this name, because the JSON is deserialised
        /// straight into T.
        /// </summary>
        private T GetDialogViewOptions<T>(string dialogName)
        {
            using var unitOfWork = simpleInjectionContainer.Resolve<IUnitOfWork>();
            return JsonHelper.JsonToOptions<T>(unitOfWork.DialogsViewOptionsRepository.GetById(dialogName)?.Value);
        }

        /// <summary>
        /// Maps a stored template back to the model. Null maps to null, which
        /// GetRecentProfileTemplate relies on. Dates are stored as UTC ticks and converted to local
        /// time. A missing date becomes DateTime.MinValue, and Name is left unset.
        /// </summary>
        private NdProfileTemplate ProfileTemplateEntityToNdProfileTemplate(RecentProfileTemplateEntity recentProfileEntity)
        {
            if (recentProfileEntity == null)
            {
                return null;
            }

            var ndProfileTemplate = new NdProfileTemplate
            {
                Attributes = recentProfileEntity.ProfileAttributes.Select(pt => new NdDocumentAttribute
                {
                    Id = pt.AttrNum,
                    Value = pt.Value,
                    DateValue = pt.DateValueUtcTicks.HasValue
                        ? new DateTime(pt.DateValueUtcTicks.Value, DateTimeKind.Utc).ToLocalTime()
                        : DateTime.MinValue,
                    Description = pt.Description,
                })
                .ToList()
            };
            return ndProfileTemplate;
        }

        /// <summary>
        /// Inverse of ProfileTemplateEntityToNdProfileTemplate. DateTime.MinValue means no date and
        /// is stored as null ticks. Other dates are converted with ToUniversalTime, so 10:00 local
        /// time in a UTC+2 zone is stored as the ticks of 08:00 UTC and read back as 10:00 local.
        /// Any DateTime whose Kind is Unspecified is treated as local by this conversion.
        /// </summary>
        private RecentProfileTemplateEntity NdProfileTemplateToProfileTemplateEntity(string userId, NdProfileTemplate profileTemplate,
            string cabinetId, Guid templateId)
        {
            var ndProfileTemplate = new RecentProfileTemplateEntity
            {
                Id = templateId,
                Cabinet = cabinetId,
                UserId = userId,
                ProfileAttributes = profileTemplate.Attributes.Select(a => new RecentProfileAttributeEntity
                {
                    AttrNum = a.Id,
                    Value = a.Value,
                    Description = a.Description,
                    DateValueUtcTicks = a.DateValue == DateTime.MinValue
                        ? (long?)null
                        : a.DateValue.ToUniversalTime().Ticks,
                })
                .ToList()
            };
            return ndProfileTemplate;
        }

        #endregion

        #endregion
    }
}
