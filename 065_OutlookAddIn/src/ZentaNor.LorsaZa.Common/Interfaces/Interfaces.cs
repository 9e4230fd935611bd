/*
 * Declares the contracts the add-in's shared code calls: SHA-512 hashing, proxy and user-agent
 * settings, requests to the LorsaZa application, lookups on the ZentaNor platform and update
 * downloads. It also covers local collections of filing data, filing history, user settings,
 * pinned locations, e-mail extracts, Outlook item states and exclusion sending items. Remote
 * answers mostly come wrapped in RequestResult, which carries Status, StatusCode and Data, while
 * several commands and collection writes return a plain bool.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ZentaNor.LorsaZa.Common.Infrastructure;
using ZentaNor.LorsaZa.Common.Models;
using ZentaNor.LorsaZa.Common.Models.ConversationFiling;
using ZentaNor.LorsaZa.Common.Models.DbCollections;
using ZentaNor.Rest.Client;
using ZentaNor.Rest.Client.DTO;
using CabinetInfo = ZentaNor.Client.Common.Contracts.Models.CabinetInfo;
using HostInfo = ZentaNor.Client.Common.Contracts.Models.HostInfo;
using StorageItemInfo = ZentaNor.Client.Common.Contracts.Models.StorageItemInfo;

namespace ZentaNor.LorsaZa.Common.Interfaces
{
    /// <summary>
    /// OutlookItemCreationService hands this to every mail, meeting and appointment wrapper it
    /// builds.
    /// </summary>
    public interface ISecurityProvider
    {
        string GetSha512Hash(string input);

        IEnumerable<string> GetSha512HashCollection(IEnumerable<string> inputCollection);
    }

    public interface IProxySettingsProvider
    {
        ProxySettings GetProxySettings();
    }

    public interface IRequestHelper
    {
        string GetUserAgentContent();
    }

    /// <summary>
    /// Declares no members, so T constrains nothing by itself.
    /// </summary>
    public interface IRepository<T>
    {
    }

    /// <summary>
    /// The three filing-location lookups return RequestResult, whereas the filing, exclusion and
    /// exclusion-removal calls return a plain bool or a list, with no status code.
    /// </summary>
    public interface ILorsaZaServiceAdapter
    {
        Task<RequestResult<PredictedSearchData>> GetPredictedFilingLocationsAsync(FilingLocationsRequest request);

        Task<RequestResult<MessageByLocationsResponse>> GetFilingLocationsForMessageAsync(MessageByLocationsRequest request);

        Task<RequestResult<FilingLocationsResponse>> GetQuickSearchLocationsAsync(QuickSearchLocationsRequest request);

        Task<bool> FileItemsAsync(List<FilingData> filingDataCollection);

        Task<List<FileItemResult>> GetFilingResultsByIdAsync(Guid id);

        Task<RequestResult<string>> GetFullPathAsync(FullPathRequest fullPathRequest);

        /// <summary>
        /// Takes an envelope ID and an Outlook account instead of the FullPathRequest that
        /// GetFullPathAsync takes.
        /// </summary>
        Task<RequestResult<string>> GetFullPathFromCacheAsync(string envelopeId, string outlookAccount);

        Task<RequestResult<FilterConfiguration>> GetFilterConfigurationAsync(string cabinetId);

        Task<RequestResult<CabinetInfo>> GetUserCabinetInfoAsync();

        Task<RequestResult<bool>> SaveCabinetInfoAsync(CabinetInfo cabinetInfo);

        Task<RequestResult<ConversationInfoResponseList>> GetConversationInfoAsync(ConversationInfoRequest request);

        Task<bool> ExcludeConversationFromConversationFilingAsync(FilingExclusionRequest request);

        Task<bool> ExcludeMessageFromConversationFilingAsync(FilingExclusionRequest request);

        Task<bool> DeleteConversationFromConversationExclusionAsync(FilingExclusionRequest request);

        Task<bool> DeleteMessageFromConversationExclusionAsync(FilingExclusionRequest request);

        Task<RequestResult<LocationInfoResponse>> GetLocationInfoAsync(string envelopeId);

        /// <summary>
        /// These two members have the same signatures as the two members of IPinnedLocationService.
        /// </summary>
        Task<bool> LoadPinnedLocations(List<string> cabinetIds);

        Task<RequestResult<bool>> HandlePinningRequest(PinRequest pinRequest);
    }

    /// <summary>
    /// Unlike the other lookups, GetCurrentHostInfoAsync returns the host info bare, without a
    /// RequestResult around it.
    /// </summary>
    public interface INdPlatformApiProvider
    {
        Task<RequestResult<FilingLocation>> GetContainerInformationAsync(SelectionResult selection);

        Task<RequestResult<List<StorageItemInfo>>> GetCabinetsAsync();

        Task<RequestResult<List<StorageItemInfo>>> GetRepositoriesAsync();

        Task<HostInfo> GetCurrentHostInfoAsync();

        Task<RequestResult<List<FilingLocation>>> GetChildrenForContainerAsync(FilingLocation parentLocation);

        Task<RequestResult<string>> GetFolderAncestryPathAsync(string envelopeId);

        /// <summary>
        /// The favorite and recent workspace lookups take the same cabinet ID and needLatestData
        /// flag and return the same CachedWorkspacesInfo type.
        /// </summary>
        Task<RequestResult<CachedWorkspacesInfo>> GetFavoriteWorkspacesAsync(string cabinetId, bool needLatestData);

        Task<RequestResult<CachedWorkspacesInfo>> GetRecentWorkspacesAsync(string cabinetId, bool needLatestData);

        Task<RequestResult<string>> GetLatestDocumentIdAsync(string internetMessageId);
    }

    public interface IUpdateApiProvider
    {
        Task<RequestResult<List<InstallerPackageInfo>>> GetVersionsForUpdateAsync(string url);

        Task<RequestResult<string>> DownloadInstallerAsync(string url, string fileName);
    }

    public interface IFilingDataCollectionProvider
    {
        Task<FilingData> GetFilingDataByIdAsync(Guid id);

        /// <summary>
        /// Returns a single FilingData, while GetAllFilingDataByInternetMessageIdAsync returns a
        /// sequence for the same message ID.
        /// </summary>
        Task<FilingData> GetFilingDataByInternetMessageIdAsync(string internetMessageId);

        Task<IEnumerable<FilingData>> GetAllFilingDataByInternetMessageIdAsync(string internetMessageId);

        Task<IEnumerable<FilingData>> GetAllFilingDataAsync();

        Task<bool> AddOrUpdateFilingDataAsync(FilingData entity, string indexPropertyName = null);

        /// <summary>
        /// isSendAndFile defaults to false and only this method takes it, while
        /// AddOrUpdateFilingDataAsync takes an optional index property name instead.
        /// </summary>
        Task<bool> UpdateFilingDataAsync(FilingData entity, bool isSendAndFile = false);

        Task<bool> DeleteFilingDataAsync(Guid id);
    }

    public interface IFilingDataHistoryCollectionProvider
    {
        Task<FilingDataHistory> GetFilingDataHistoryByIdAsync(Guid id);
    }

    /// <summary>
    /// Has the same pair of members as IUserSettingsCollectionProvider, but its setter returns a
    /// bare Task where the collection provider's returns Task&lt;bool&gt;.
    /// </summary>
    public interface IDefaultCabinetProvider
    {
        Task<string> GetDefaultCabinetId();

        Task SetDefaultCabinetId(string cabinetId);
    }

    public interface IUserSettingsCollectionProvider
    {
        Task<string> GetDefaultCabinetIdAsync();

        Task<bool> SetDefaultCabinetIdAsync(string cabinetId);
    }

    public interface IPinnedLocationService
    {
        Task<bool> LoadPinnedLocations(List<string> cabinetIds);

        Task<RequestResult<bool>> HandlePinningRequest(PinRequest pinRequest);
    }

    public interface IEmailExtractCollectionProvider
    {
        Task<EmailExtract> GetEmailExtractByIdAsync(string id);

        Task<bool> AddOrUpdateEmailExtractAsync(EmailExtract entity);
    }

    /// <summary>
    /// OutlookItemsStateService calls all three members; the bool results of add-or-update and
    /// removal are awaited but discarded there.
    /// </summary>
    public interface IOutlookItemsStateCollectionProvider
    {
        Task<OutlookItemState> GetOutlookItemStateByIdAsync(Guid id);

        Task<bool> AddOrUpdateOutlookItemStateAsync(OutlookItemState entity);

        Task<bool> RemoveOutlookItemStateAsync(Guid id);
    }

    /// <summary>
    /// Offers read and delete by Guid ID, plus a read and a delete over the whole collection.
    /// </summary>
    public interface IFilingExclusionSendingItemCollectionProvider
    {
        Task<ConversationFilingExclusionSendingItemData> GetFilingExclusionSendingItemDataByIdAsync(Guid id);

        Task<IEnumerable<ConversationFilingExclusionSendingItemData>> GetAllFilingExclusionSendingItemDataAsync();

        Task<bool> AddOrUpdateFilingExclusionSendingItemDataAsync(ConversationFilingExclusionSendingItemData entity);

        Task<bool> DeleteFilingExclusionSendingItemDataByIdAsync(Guid id);

        Task<bool> DeleteAllFilingExclusionSendingItemDataAsync();
    }
}
