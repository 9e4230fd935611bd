using System.Collections.Generic;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;

namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    /// <summary>
    /// Provides access to ND storage to get/set user specific settings
    /// </summary>
    public interface IUserSettingsAdapter
    {
        /// <summary>
        /// Failure reporting differs per member. Some return OperationResult, some return plain
        /// values, and most saves return void, so a failed save cannot be detected through the
        /// return value.
        /// </summary>
        OperationResult SetUserDefaultSortScope(bool useSortByKey);

        OperationResult<bool> IsDefaultSortByKey();

        /// <summary>
        /// Sets or saves the current user's profile template properties into the ND storage
        /// </summary>
        /// <param name="profileTemplate">Profile template to save - ID of the details to save</param>
        /// <param name="cabinetId">Cabinet ID</param>
        void SaveRecentProfileTemplate(NdProfileTemplate profileTemplate, string cabinetId);

        /// <summary>
        /// Loads the current user's dialog specific view properties from the ND storage
        /// </summary>
        /// <param name="cabinetId">Cabinet ID to load profile templates for</param>
        /// <returns>Profile template object obtained from the ND storage</returns>
        OperationResult<NdProfileTemplate> GetRecentProfileTemplate(string cabinetId);

        /// <summary>
        /// Sets or saves the current user's dialog specific view properties into the ND storage
        /// </summary>
        /// <param name="viewTypeName">Dialog type name which has been provided as ViewModelTypeName property of the DialogVisualParameters provider</param>
        /// <param name="dialogVisualParameters">Dialog visual properties that need to be saved</param>
        void SaveDialogViewProperties(string viewTypeName, DialogVisualParameters dialogVisualParameters);

        /// <summary>
        /// Loads the current user's dialog specific view properties from the ND storage
        /// </summary>
        /// <param name="viewTypeName">Dialog type name which has been provided as ViewModelTypeName property of the DialogVisualParameters provider</param>
        /// <returns>Dialog visual properties that need to be loaded</returns>
        DialogVisualParameters LoadDialogViewProperties(string viewTypeName);

        /// <summary>
        /// Loads the current user's last used Advanced search properties from the ND storage
        /// </summary>
        /// <param name="cabinetId">Cabinet ID</param>
        OperationResult<AdvancedSearchParameters> LoadAdvancedSearchProperties(string cabinetId);

        /// <summary>
        /// Sets or saves the current user's Advanced search properties into the ND storage
        /// </summary>
        /// <param name="cabinetId">Cabinet ID</param>
        /// <param name="advancedSearchParameters">Advanced search parameters instance that needs to be saved</param>
        void SaveAdvancedSearchProperties(string cabinetId, AdvancedSearchParameters advancedSearchParameters);

        /// <summary>
        /// Sets or saves the current user's default navigation location
        /// </summary>
        void SetDefaultNavigationLocation(string navigationLocation);

        /// <summary>
        /// Gets the current user's default navigation location
        /// </summary>
        OperationResult<string> GetDefaultNavigationLocation();

        /// <summary>
        /// Saves custom profile columns to the UserSettings database
        /// </summary>
        void SaveCustomUserColumns(string userId, IEnumerable<CustomProfileColumnInfo> columns);

        /// <summary>
        /// Like SaveCustomUserColumns, this takes an explicit userId, while the other members act
        /// on the current user.
        /// </summary>
        List<CustomProfileColumnInfo> GetCustomUserColumns(string userId);

        /// <summary>
        /// Pairs with LoadActivityCenterViewProperties, which reads back what is saved here.
        /// </summary>
        void SaveActivityCenterViewProperties(ActivityCenterVisualParameters activityCenterVisualParameters);

        /// <summary>
        /// Loads the current user's activity center specific view properties from the ND storage.
        /// </summary>
        ActivityCenterVisualParameters LoadActivityCenterViewProperties();

        /// <summary>
        /// Save multiple container selection dialog visual properties
        /// </summary>
        void SaveMultipleContainerSelectionViewProperties(MultipleContainerSelectionDialogVisualParameters param);

        /// <summary>
        /// Load multiple container selection dialog visual properties
        /// </summary>
        MultipleContainerSelectionDialogVisualParameters LoadMultipleContainerSelectionDialogViewProperties();

        /// <summary>
        /// Load outlook document list panel visual properties
        /// </summary>
        OutlookDocumentListPanelVisualParameters LoadOutlookDocumentListProperties();

        /// <summary>
        /// Save outlook document list panel visual properties
        /// </summary>
        void SaveOutlookDocumentListProperties(OutlookDocumentListPanelVisualParameters param);

        /// <summary>
        /// Pairs with GetSelectedDocumentImportMode.
        /// </summary>
        void SaveSelectedDocumentImportMode(DocumentImportMode documentImportMode);

        DocumentImportMode GetSelectedDocumentImportMode();

        /// <summary>
        /// The id is nullable, so null is a valid value to save and may come back from
        /// GetDocumentImportEditingSessionId.
        /// </summary>
        void SaveDocumentImportEditingSessionId(System.Guid? sessionId);

        System.Guid? GetDocumentImportEditingSessionId();

        /// <summary>
        /// Pairs with GetDeleteEmptiedFolders.
        /// </summary>
        void SaveDeleteEmptiedFolders(bool deleteEmptiedFolders);
        bool GetDeleteEmptiedFolders();
    }
}
