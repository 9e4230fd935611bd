/*
 * Stores and loads per-user preferences: the default sort scope, the recent profile template and
 * advanced search per cabinet id, dialog view properties per view type name, the default search
 * cabinet and navigation location, and custom columns per user id. Getters return OperationResult,
 * except LoadDialogViewProperties and GetCustomUserColumns, which return values directly. Every
 * save or set other than SetUserDefaultSortScope returns nothing.
 */
using ZentaNor.Client.Common.Models;
using ZentaNor.Rest.Client;
using ZentaNor.Rest.Client.DTO;
using System.Collections.Generic;

namespace ZentaNor.Client.Common.Interfaces
{
    public interface IUserSettingsAdapter
    {
        OperationResult SetUserDefaultSortScope(bool useSortByKey);

        OperationResult<bool> IsDefaultSortByKey();

        void SaveRecentProfileTemplate(NdProfileTemplate profileTemplate, string cabinetId);

        OperationResult<NdProfileTemplate> GetRecentProfileTemplate(string cabinetId);

        void SaveDialogViewProperties(string viewTypeName, DialogVisualParameters dialogVisualParameters);

        DialogVisualParameters LoadDialogViewProperties(string viewTypeName);

        OperationResult<AdvancedSearchParameters> LoadAdvancedSearchProperties(string cabinetId);

        void SaveAdvancedSearchProperties(string cabinetId, AdvancedSearchParameters advancedSearchParameters);

        void SetDefaultSearchCabinet(SearchCabinetInfo searchCabinetInfo);

        OperationResult<SearchCabinetInfo> GetDefaultSearchCabinet();

        void SetDefaultNavigationLocation(string navigationLocation);

        OperationResult<string> GetDefaultNavigationLocation();

        void SaveCustomUserColumns(string userId, IEnumerable<CustomProfileColumnInfo> columns);

        List<CustomProfileColumnInfo> GetCustomUserColumns(string userId);
    }
}
