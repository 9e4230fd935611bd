/*
 * A single WCF service object in which every operation awaits one call on one of ten injected
 * collaborators and returns that result unchanged. Platform lookups go to NdPlatformApiProvider.
 * Predictions, searches, filing, exclusions and cabinet info go to LorsaZaServiceAdapter, updates
 * go to UpdateApiProvider, and pins go to PinnedLocationService. Stored records go to the
 * collection providers. Unity fills the collaborators by property injection before any operation
 * can work, and one shared instance serves all concurrent callers.
 */
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling.WCF;

using ZentaNor.LorsaZa.Common.Infrastructure;
using ZentaNor.LorsaZa.Common.Interfaces;
using ZentaNor.LorsaZa.Common.Models;
using ZentaNor.LorsaZa.Common.Models.DbCollections;
using ZentaNor.Rest.Client.DTO;
using Unity;
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading.Tasks;
using ZentaNor.LorsaZa.Common.Models.ConversationFiling;
using CabinetInfo = ZentaNor.Client.Common.Contracts.Models.CabinetInfo;
using HostInfo = ZentaNor.Client.Common.Contracts.Models.HostInfo;
using StorageItemInfo = ZentaNor.Client.Common.Contracts.Models.StorageItemInfo;

namespace ZentaNor.LorsaZa.Application.Service
{
    /// <summary>
    /// The Enterprise Library exception-shielding policy named here decides what a client receives
    /// when an operation throws, rather than the raw exception.
    /// </summary>
    [ExceptionShielding("WCF Exception Shielding")]
    [ServiceBehavior(UseSynchronizationContext = false, ConcurrencyMode = ConcurrencyMode.Multiple, InstanceContextMode = InstanceContextMode.Single)]
    public class LorsaZaCommunicationService : ILorsaZaCommunicationService
    {
        /// <summary>
        /// Unity sets [Dependency] properties only when the container builds or builds up the
        /// instance. Created any other way, they stay null, and the first operation using one
        /// faults its task with NullReferenceException.
        /// </summary>
        [Dependency]
        public ILorsaZaServiceAdapter LorsaZaServiceAdapter { get; set; }

        /// <summary>
        /// Serves cabinets, repositories, container details and children, host info, ancestry
        /// paths, favourite and recent workspaces, and latest document ids.
        /// </summary>
        [Dependency]
        public INdPlatformApiProvider NdPlatformApiProvider { get; set; }

        /// <summary>
        /// Backs the single-record and lookup operations on FilingData. FileItemsAsync instead
        /// hands its list to LorsaZaServiceAdapter.
        /// </summary>
        [Dependency]
        public IFilingDataCollectionProvider FilingDataCollectionProvider { get; set; }

        [Dependency]
        public IFilingDataHistoryCollectionProvider FilingDataHistoryCollectionProvider { get; set; }

        /// <summary>
        /// Reads and writes the default cabinet id for GetDefaultCabinetId and SetDefaultCabinetId.
        /// </summary>
        [Dependency]
        public IUserSettingsCollectionProvider UserSettingsCollectionProvider { get; set; }

        [Dependency]
        public IPinnedLocationService PinnedLocationService { get; set; }

        [Dependency]
        public IUpdateApiProvider UpdateApiProvider { get; set; }

        [Dependency]
        public IEmailExtractCollectionProvider EmailExtractCollectionProvider { get; set; }

        [Dependency]
        public IOutlookItemsStateCollectionProvider OutlookItemsStateCollectionProvider { get; set; }

        [Dependency]
        public IFilingExclusionSendingItemCollectionProvider FilingExclusionSendingItemCollectionProvider { get; set; }

        /// <summary>
        /// Each operation is an async method awaiting its collaborator. An exception the
        /// collaborator throws, even synchronously, is stored in the returned task and reaches WCF
        /// when the task completes.
        /// </summary>
        public async Task<RequestResult<List<StorageItemInfo>>> GetCabinetsAsync()
        {
            return await NdPlatformApiProvider.GetCabinetsAsync();
        }

        public async Task<RequestResult<FilingLocation>> GetContainerInformationAsync(SelectionResult containerEnvelopeId)
        {
            return await NdPlatformApiProvider.GetContainerInformationAsync(containerEnvelopeId);
        }

        public async Task<RequestResult<List<StorageItemInfo>>> GetRepositoriesAsync()
        {
            return await NdPlatformApiProvider.GetRepositoriesAsync();
        }

        /// <summary>
        /// Prediction, message-location and quick-search requests all reach the adapter as request
        /// objects, and its RequestResult comes back unchanged.
        /// </summary>
        public async Task<RequestResult<PredictedSearchData>> GetPredictedFilingLocationsAsync(FilingLocationsRequest request)
        {
            return await LorsaZaServiceAdapter.GetPredictedFilingLocationsAsync(request);
        }

        public async Task<RequestResult<MessageByLocationsResponse>> GetFilingLocationsForMessageAsync(MessageByLocationsRequest request)
        {
            return await LorsaZaServiceAdapter.GetFilingLocationsForMessageAsync(request);
        }

        public async Task<RequestResult<FilingLocationsResponse>> GetQuickSearchLocationsAsync(QuickSearchLocationsRequest request)
        {
            return await LorsaZaServiceAdapter.GetQuickSearchLocationsAsync(request);
        }

        /// <summary>
        /// No per-item outcome is returned here. GetFilingResultsByIdAsync fetches a FileItemResult
        /// list by Guid from the same adapter.
        /// </summary>
        public async Task<bool> FileItemsAsync(List<FilingData> filingDataCollection)
        {
            return await LorsaZaServiceAdapter.FileItemsAsync(filingDataCollection);
        }

        public async Task<List<FileItemResult>> GetFilingResultsByIdAsync(Guid id)
        {
            return await LorsaZaServiceAdapter.GetFilingResultsByIdAsync(id);
        }

        public async Task<HostInfo> GetCurrentHostInfoAsync()
        {
            return await NdPlatformApiProvider.GetCurrentHostInfoAsync();
        }

        /// <summary>
        /// parentContainer has the FilingLocation type carried by GetContainerInformationAsync's
        /// result, so that value can be passed straight back here.
        /// </summary>
        public async Task<RequestResult<List<FilingLocation>>> GetChildrenForContainerAsync(FilingLocation parentContainer)
        {
            return await NdPlatformApiProvider.GetChildrenForContainerAsync(parentContainer);
        }

        public async Task<bool> AddOrUpdateOutlookItemInfoToDbAsync(FilingData filingData, string indexPropertyName = null)
        {
            return await FilingDataCollectionProvider.AddOrUpdateFilingDataAsync(filingData, null);
        }

        public async Task<bool> UpdateFilingDataAsync(FilingData entity, bool isSendAndFile)
        {
            return await FilingDataCollectionProvider.UpdateFilingDataAsync(entity, isSendAndFile);
        }

        public async Task<FilingData> GetFilingDataByIdAsync(Guid id)
        {
            return await FilingDataCollectionProvider.GetFilingDataByIdAsync(id);
        }

        /// <summary>
        /// Yields one FilingData for the message id. The next operation asks the same provider for
        /// an IEnumerable under that id.
        /// </summary>
        public async Task<FilingData> GetFilingDataByInternetMessageIdAsync(string internetMessageId)
        {
            return await FilingDataCollectionProvider.GetFilingDataByInternetMessageIdAsync(internetMessageId);
        }

        public async Task<IEnumerable<FilingData>> GetAllFilingDataByInternetMessageIdAsync(string internetMessageId)
        {
            return await FilingDataCollectionProvider.GetAllFilingDataByInternetMessageIdAsync(internetMessageId);
        }

        public async Task<IEnumerable<FilingData>> GetAllFilingDataAsync()
        {
            return await FilingDataCollectionProvider.GetAllFilingDataAsync();
        }

        public async Task<bool> DeleteFilingDataAsync(Guid id)
        {
            return await FilingDataCollectionProvider.DeleteFilingDataAsync(id);
        }

        public async Task<FilingDataHistory> GetFilingDataHistoryByIdAsync(Guid id)
        {
            return await FilingDataHistoryCollectionProvider.GetFilingDataHistoryByIdAsync(id);
        }

        /// <summary>
        /// The default-cabinet operations return a plain string and bool, not a RequestResult.
        /// </summary>
        public async Task<string> GetDefaultCabinetId()
        {
            return await UserSettingsCollectionProvider.GetDefaultCabinetIdAsync();
        }

        public async Task<bool> SetDefaultCabinetId(string cabinetId)
        {
            return await UserSettingsCollectionProvider.SetDefaultCabinetIdAsync(cabinetId);
        }

        /// <summary>
        /// Ancestry comes from the platform provider by envelope id. GetFullPathAsync and
        /// GetFullPathFromCacheAsync ask the adapter instead, and all three yield
        /// RequestResult&lt;string&gt;.
        /// </summary>
        public async Task<RequestResult<string>> GetFolderAncestryPath(string envelopeId)
        {
            return await NdPlatformApiProvider.GetFolderAncestryPathAsync(envelopeId);
        }

        public async Task<RequestResult<string>> GetFullPathAsync(FullPathRequest fullPathRequest)
        {
            return await LorsaZaServiceAdapter.GetFullPathAsync(fullPathRequest);
        }

        public async Task<RequestResult<string>> GetFullPathFromCacheAsync(string envelopeId, string outlookAccount)
        {
            return await LorsaZaServiceAdapter.GetFullPathFromCacheAsync(envelopeId, outlookAccount);
        }

        /// <summary>
        /// Update support uses two UpdateApiProvider calls. One lists InstallerPackageInfo entries
        /// for a url, and DownloadInstallerAsync takes a url and fileName.
        /// </summary>
        public async Task<RequestResult<List<InstallerPackageInfo>>> GetVersionsForUpdateAsync(string url)
        {
            return await UpdateApiProvider.GetVersionsForUpdateAsync(url);
        }

        public async Task<RequestResult<string>> DownloadInstallerAsync(string url, string fileName)
        {
            return await UpdateApiProvider.DownloadInstallerAsync(url, fileName);
        }

        /// <summary>
        /// needLatestData travels with the cabinet id, and both workspace operations return the
        /// provider's CachedWorkspacesInfo result untouched.
        /// </summary>
        public async Task<RequestResult<CachedWorkspacesInfo>> GetFavoriteWorkspacesAsync(string cabinetId, bool needLatestData)
        {
            return await NdPlatformApiProvider.GetFavoriteWorkspacesAsync(cabinetId, needLatestData);
        }

        public async Task<RequestResult<CachedWorkspacesInfo>> GetRecentWorkspacesAsync(string cabinetId, bool needLatestData)
        {
            return await NdPlatformApiProvider.GetRecentWorkspacesAsync(cabinetId, needLatestData);
        }

        /// <summary>
        /// Email extracts use a string id, whereas filing data, history, item state and
        /// exclusion-sending records use Guid ids.
        /// </summary>
        public async Task<EmailExtract> GetEmailExtractByIdAsync(string id)
        {
            return await EmailExtractCollectionProvider.GetEmailExtractByIdAsync(id);
        }

        public async Task<bool> AddOrUpdateEmailExtractAsync(EmailExtract entity)
        {
            return await EmailExtractCollectionProvider.AddOrUpdateEmailExtractAsync(entity);
        }

        public async Task<RequestResult<FilterConfiguration>> GetFilterConfigurationAsync(string cabinetId)
        {
            return await LorsaZaServiceAdapter.GetFilterConfigurationAsync(cabinetId);
        }

        /// <summary>
        /// CabinetInfo is the client-contracts type named by the alias above. Saving it returns
        /// RequestResult&lt;bool&gt;, while the exclusion calls return plain bool.
        /// </summary>
        public async Task<RequestResult<CabinetInfo>> GetUserCabinetInfoAsync()
        {
            return await LorsaZaServiceAdapter.GetUserCabinetInfoAsync();
        }

        public async Task<RequestResult<bool>> SaveCabinetInfoAsync(CabinetInfo cabinetInfo)
        {
            return await LorsaZaServiceAdapter.SaveCabinetInfoAsync(cabinetInfo);
        }

        public async Task<RequestResult<ConversationInfoResponseList>> GetConversationInfoAsync(ConversationInfoRequest request)
        {
            return await LorsaZaServiceAdapter.GetConversationInfoAsync(request);
        }

        /// <summary>
        /// The four exclusion operations take the same FilingExclusionRequest and differ only in
        /// the adapter method: exclude or delete, for a conversation or a single message.
        /// </summary>
        public async Task<bool> ExcludeConversationFromConversationFilingAsync(FilingExclusionRequest request)
        {
            return await LorsaZaServiceAdapter.ExcludeConversationFromConversationFilingAsync(request);
        }

        public async Task<bool> ExcludeMessageFromConversationFilingAsync(FilingExclusionRequest request)
        {            
            return await LorsaZaServiceAdapter.ExcludeMessageFromConversationFilingAsync(request);
        }

        public async Task<bool> DeleteConversationFromConversationExclusionAsync(FilingExclusionRequest request)
        {
            return await LorsaZaServiceAdapter.DeleteConversationFromConversationExclusionAsync(request);
        }

        public async Task<bool> DeleteMessageFromConversationExclusionAsync(FilingExclusionRequest request)
        {
            return await LorsaZaServiceAdapter.DeleteMessageFromConversationExclusionAsync(request);
        }

        public async Task<RequestResult<LocationInfoResponse>> GetLocationInfoAsync(string envelopeId)
        {
            return await LorsaZaServiceAdapter.GetLocationInfoAsync(envelopeId);
        }

        /// <summary>
        /// Loading takes a list of cabinet ids and returns bool, while HandlePinningRequest returns
        /// RequestResult&lt;bool&gt;.
        /// </summary>
        public async Task<bool> LoadPinnedLocations(List<string> cabinetIds)
        {
            return await PinnedLocationService.LoadPinnedLocations(cabinetIds);
        }

        public async Task<RequestResult<bool>> HandlePinningRequest(PinRequest pinRequest)
        {
            return await PinnedLocationService.HandlePinningRequest(pinRequest);
        }

        /// <summary>
        /// Uses the internet message id, the same key that the local FilingData lookups take.
        /// </summary>
        public async Task<RequestResult<string>> GetLatestDocumentIdAsync(string internetMessageId)
        {
            return await NdPlatformApiProvider.GetLatestDocumentIdAsync(internetMessageId);
        }

        /// <summary>
        /// Item state has get, add-or-update and remove operations on one provider, keyed by Guid.
        /// </summary>
        public async Task<OutlookItemState> GetOutlookItemStateByIdAsync(Guid id)
        {
            return await OutlookItemsStateCollectionProvider.GetOutlookItemStateByIdAsync(id);
        }

        public async Task<bool> AddOrUpdateOutlookItemStateAsync(OutlookItemState entity)
        {
            return await OutlookItemsStateCollectionProvider.AddOrUpdateOutlookItemStateAsync(entity);
        }

        public async Task<bool> RemoveOutlookItemStateAsync(Guid id)
        {
            return await OutlookItemsStateCollectionProvider.RemoveOutlookItemStateAsync(id);
        }
        /// <summary>
        /// Exclusion-sending records have per-id get and delete, get-all, add-or-update and
        /// delete-all, all on one provider.
        /// </summary>
        public async Task<ConversationFilingExclusionSendingItemData> GetFilingExclusionSendingItemDataByIdAsync(Guid id)
        {
            return await FilingExclusionSendingItemCollectionProvider.GetFilingExclusionSendingItemDataByIdAsync(id);
        }

        public async Task<IEnumerable<ConversationFilingExclusionSendingItemData>> GetAllFilingExclusionSendingItemDataAsync()
        {
            return await FilingExclusionSendingItemCollectionProvider.GetAllFilingExclusionSendingItemDataAsync();
        }

        public async Task<bool> AddOrUpdateFilingExclusionSendingItemDataAsync(ConversationFilingExclusionSendingItemData entity)
        {
            return await FilingExclusionSendingItemCollectionProvider.AddOrUpdateFilingExclusionSendingItemDataAsync(entity);
        }

        public async Task<bool> DeleteFilingExclusionSendingItemDataByIdAsync(Guid id)
        {
            return await FilingExclusionSendingItemCollectionProvider.DeleteFilingExclusionSendingItemDataByIdAsync(id);
        }

        /// <summary>
        /// Takes no id or filter, unlike DeleteFilingExclusionSendingItemDataByIdAsync. The
        /// provider decides what is removed.
        /// </summary>
        public async Task<bool> DeleteAllFilingExclusionSendingItemDataAsync()
        {
            return await FilingExclusionSendingItemCollectionProvider.DeleteAllFilingExclusionSendingItemDataAsync();
        }
    }
}
