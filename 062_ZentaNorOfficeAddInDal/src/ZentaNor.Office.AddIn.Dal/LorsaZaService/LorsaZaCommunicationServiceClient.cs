// The client of the LorsaZa application's communication service (a service reference of the add-in's DAL): the same
// operations as ZentaNor.LorsaZa.Application.Service.ILorsaZaCommunicationService, each in its task-based form, and the
// faults the service answers.
namespace ZentaNor.LorsaZa.AddIn.Dal.LorsaZaService
{
    using System;
    using System.Collections.Generic;
    using System.ServiceModel;
    using System.Threading.Tasks;

    using ZentaNor.LorsaZa.Common.Infrastructure;
    using ZentaNor.LorsaZa.Common.Models;
    using ZentaNor.LorsaZa.Common.Models.ConversationFiling;
    using ZentaNor.LorsaZa.Common.Models.DbCollections;
    using ZentaNor.Rest.Client.DTO;
    using CabinetInfo = ZentaNor.Client.Common.Contracts.Models.CabinetInfo;
    using EchoingServiceFault = ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault;
    using EchoingServiceRestResponseFault = ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault;
    using HostInfo = ZentaNor.Client.Common.Contracts.Models.HostInfo;
    using StorageItemInfo = ZentaNor.Client.Common.Contracts.Models.StorageItemInfo;

    /// <summary>
    /// ConfigurationName is the contract name an endpoint in configuration would use. The client
    /// below passes its binding and address in code, so it does not need such an entry to connect.
    /// </summary>
    [ServiceContract(ConfigurationName = "LorsaZaService.ILorsaZaCommunicationService")]
    public interface ILorsaZaCommunicationService
    {
        /// <summary>
        /// Every operation lists both fault types, so when the service sends either type the
        /// awaiting caller gets a FaultException of that type, and any other fault arrives as a
        /// plain FaultException. For task-based methods WCF takes the operation name without the
        /// Async suffix, so each method matches the service operation with the shorter name.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        Task<RequestResult<List<StorageItemInfo>>> GetCabinetsAsync();

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        Task<RequestResult<FilingLocation>> GetContainerInformationAsync(SelectionResult selectionInfo);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        Task<RequestResult<List<StorageItemInfo>>> GetRepositoriesAsync();

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        Task<RequestResult<PredictedSearchData>> GetPredictedFilingLocationsAsync(FilingLocationsRequest request);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        Task<RequestResult<MessageByLocationsResponse>> GetFilingLocationsForMessageAsync(MessageByLocationsRequest request);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        Task<RequestResult<FilingLocationsResponse>> GetQuickSearchLocationsAsync(QuickSearchLocationsRequest request);

        /// <summary>
        /// IsOneWay is not set, so even operations that return bool wait for the service's reply
        /// before their task completes.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        Task<bool> FileItemsAsync(List<FilingData> filingDataCollection);

        /// <summary>
        /// The Guid is a value type, so a caller can't send null here; the string-keyed lookups
        /// below send null as given.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        Task<List<FileItemResult>> GetFilingResultsByIdAsync(Guid id);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        Task<HostInfo> GetCurrentHostInfoAsync();

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        Task<RequestResult<List<FilingLocation>>> GetChildrenForContainerAsync(FilingLocation parentContainer);

        /// <summary>
        /// The default of indexPropertyName applies only to C# callers; WCF still sends the
        /// parameter, as null when it is left out.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        Task<bool> AddOrUpdateOutlookItemInfoToDbAsync(FilingData filingData, string indexPropertyName = null);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        Task<bool> UpdateFilingDataAsync(FilingData filingData, bool isSendAndFile);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        Task<FilingData> GetFilingDataByIdAsync(Guid id);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        Task<FilingData> GetFilingDataByInternetMessageIdAsync(string internetMessageId);

        /// <summary>
        /// Returns a list for one internet message id, where GetFilingDataByInternetMessageIdAsync
        /// above returns a single FilingData for the same key.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        Task<List<FilingData>> GetAllFilingDataByInternetMessageIdAsync(string internetMessageId);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        Task<List<FilingData>> GetAllFilingDataAsync();

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        Task<bool> DeleteFilingDataAsync(Guid id);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        Task<FilingDataHistory> GetFilingDataHistoryByIdAsync(Guid id);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        Task<string> GetDefaultCabinetIdAsync();

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        Task<bool> SetDefaultCabinetIdAsync(string cabinetId);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        Task<RequestResult<string>> GetFolderAncestryPathAsync(string envelopeId);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        Task<RequestResult<string>> GetFullPathAsync(FullPathRequest fullPathRequest);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        Task<RequestResult<string>> GetFullPathFromCacheAsync(string envelopeId, string outlookAccount);

        /// <summary>
        /// Only the url string is sent; the caller gets a wrapped list of installer packages back.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        Task<RequestResult<List<InstallerPackageInfo>>> GetVersionsForUpdateAsync(string url);

        /// <summary>
        /// Both strings go to the service as given; the wrapped string result comes back in the
        /// reply.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        Task<RequestResult<string>> DownloadInstallerAsync(string url, string fileName);

        /// <summary>
        /// The bool is sent with the cabinet id; the favorite and recent workspace calls share the
        /// same signature and result type.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        Task<RequestResult<CachedWorkspacesInfo>> GetFavoriteWorkspacesAsync(string cabinetId, bool needLatestData);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        Task<RequestResult<CachedWorkspacesInfo>> GetRecentWorkspacesAsync(string cabinetId, bool needLatestData);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        Task<EmailExtract> GetEmailExtractByIdAsync(string id);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        Task<bool> AddOrUpdateEmailExtractAsync(EmailExtract entity);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        Task<RequestResult<FilterConfiguration>> GetFilterConfigurationAsync(string cabinetId);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        Task<RequestResult<CabinetInfo>> GetUserCabinetInfoAsync();

        /// <summary>
        /// Even a plain success flag comes back wrapped in RequestResult here, unlike the bool
        /// operations that return the value itself.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        Task<RequestResult<bool>> SaveCabinetInfoAsync(CabinetInfo cabinetInfo);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        Task<RequestResult<LocationInfoResponse>> GetLocationInfoAsync(string envelopeId);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        Task<RequestResult<ConversationInfoResponseList>> GetConversationInfoAsync(ConversationInfoRequest request);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        Task<bool> ExcludeConversationFromConversationFilingAsync(FilingExclusionRequest request);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        Task<bool> ExcludeMessageFromConversationFilingAsync(FilingExclusionRequest request);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        Task<bool> DeleteConversationFromConversationExclusionAsync(FilingExclusionRequest request);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        Task<bool> DeleteMessageFromConversationExclusionAsync(FilingExclusionRequest request);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        Task<bool> LoadPinnedLocationsAsync(List<string> cabinetIds);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        Task<RequestResult<bool>> HandlePinningRequestAsync(PinRequest pinRequest);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        Task<RequestResult<string>> GetLatestDocumentIdAsync(string internetMessageId);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        Task<OutlookItemState> GetOutlookItemStateByIdAsync(Guid id);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        Task<bool> AddOrUpdateOutlookItemStateAsync(OutlookItemState entity);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        Task<bool> RemoveOutlookItemStateAsync(Guid id);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        Task<ConversationFilingExclusionSendingItemData> GetFilingExclusionSendingItemDataByIdAsync(Guid id);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        Task<List<ConversationFilingExclusionSendingItemData>> GetAllFilingExclusionSendingItemDataAsync();

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        Task<bool> AddOrUpdateFilingExclusionSendingItemDataAsync(ConversationFilingExclusionSendingItemData entity);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        Task<bool> DeleteFilingExclusionSendingItemDataByIdAsync(Guid id);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        Task<bool> DeleteAllFilingExclusionSendingItemDataAsync();
    }

    /// <summary>
    /// A client for the contract above: each method forwards to the Channel proxy of ClientBase and
    /// returns the service's task without awaiting it, so faults and timeouts surface where the
    /// caller awaits. As with any ClientBase, once the channel has faulted, later calls on the same
    /// instance fail, and a new client has to be created.
    /// </summary>
    public class LorsaZaCommunicationServiceClient : ClientBase<ILorsaZaCommunicationService>, ILorsaZaCommunicationService
    {
        /// <summary>
        /// A new NetNamedPipeBinding keeps its defaults, among them a 65,536-byte limit on received
        /// messages and a one-minute send timeout, so a larger reply or a slower call fails on the
        /// client. The pipe address comes from EnvironmentHelper.LorsaZaNamedPipeUri.
        /// </summary>
        public LorsaZaCommunicationServiceClient()
            : base(new NetNamedPipeBinding(), new EndpointAddress(EnvironmentHelper.LorsaZaNamedPipeUri))
        {
        }

        public Task<RequestResult<List<StorageItemInfo>>> GetCabinetsAsync()
        {
            // The returned task completes when the reply arrives; parameters are serialized when
            // the call is made, so changes a caller makes to them afterwards are not sent.
            return Channel.GetCabinetsAsync();
        }

        public Task<RequestResult<FilingLocation>> GetContainerInformationAsync(SelectionResult selectionInfo)
        {
            return Channel.GetContainerInformationAsync(selectionInfo);
        }

        public Task<RequestResult<List<StorageItemInfo>>> GetRepositoriesAsync()
        {
            return Channel.GetRepositoriesAsync();
        }

        public Task<RequestResult<PredictedSearchData>> GetPredictedFilingLocationsAsync(FilingLocationsRequest request)
        {
            return Channel.GetPredictedFilingLocationsAsync(request);
        }

        public Task<RequestResult<MessageByLocationsResponse>> GetFilingLocationsForMessageAsync(MessageByLocationsRequest request)
        {
            return Channel.GetFilingLocationsForMessageAsync(request);
        }

        public Task<RequestResult<FilingLocationsResponse>> GetQuickSearchLocationsAsync(QuickSearchLocationsRequest request)
        {
            return Channel.GetQuickSearchLocationsAsync(request);
        }

        public Task<bool> FileItemsAsync(List<FilingData> filingDataCollection)
        {
            return Channel.FileItemsAsync(filingDataCollection);
        }

        public Task<List<FileItemResult>> GetFilingResultsByIdAsync(Guid id)
        {
            return Channel.GetFilingResultsByIdAsync(id);
        }

        public Task<HostInfo> GetCurrentHostInfoAsync()
        {
            return Channel.GetCurrentHostInfoAsync();
        }

        public Task<RequestResult<List<FilingLocation>>> GetChildrenForContainerAsync(FilingLocation parentContainer)
        {
            return Channel.GetChildrenForContainerAsync(parentContainer);
        }

        /// <summary>
        /// The default null is declared on this method too, so callers of the class can leave the
        /// index property name out.
        /// </summary>
        public Task<bool> AddOrUpdateOutlookItemInfoToDbAsync(FilingData filingData, string indexPropertyName = null)
        {
            return Channel.AddOrUpdateOutlookItemInfoToDbAsync(filingData, indexPropertyName);
        }

        public Task<bool> UpdateFilingDataAsync(FilingData filingData, bool isSendAndFile)
        {
            return Channel.UpdateFilingDataAsync(filingData, isSendAndFile);
        }

        public Task<FilingData> GetFilingDataByIdAsync(Guid id)
        {
            return Channel.GetFilingDataByIdAsync(id);
        }

        public Task<FilingData> GetFilingDataByInternetMessageIdAsync(string internetMessageId)
        {
            return Channel.GetFilingDataByInternetMessageIdAsync(internetMessageId);
        }

        public Task<List<FilingData>> GetAllFilingDataByInternetMessageIdAsync(string internetMessageId)
        {
            return Channel.GetAllFilingDataByInternetMessageIdAsync(internetMessageId);
        }

        public Task<List<FilingData>> GetAllFilingDataAsync()
        {
            return Channel.GetAllFilingDataAsync();
        }

        public Task<bool> DeleteFilingDataAsync(Guid id)
        {
            return Channel.DeleteFilingDataAsync(id);
        }

        public Task<FilingDataHistory> GetFilingDataHistoryByIdAsync(Guid id)
        {
            return Channel.GetFilingDataHistoryByIdAsync(id);
        }

        /// <summary>
        /// The returned string is the service's reply as is; the client adds no default when it is
        /// null or empty.
        /// </summary>
        public Task<string> GetDefaultCabinetIdAsync()
        {
            return Channel.GetDefaultCabinetIdAsync();
        }

        public Task<bool> SetDefaultCabinetIdAsync(string cabinetId)
        {
            return Channel.SetDefaultCabinetIdAsync(cabinetId);
        }

        public Task<RequestResult<string>> GetFolderAncestryPathAsync(string envelopeId)
        {
            return Channel.GetFolderAncestryPathAsync(envelopeId);
        }

        public Task<RequestResult<string>> GetFullPathAsync(FullPathRequest fullPathRequest)
        {
            return Channel.GetFullPathAsync(fullPathRequest);
        }

        public Task<RequestResult<string>> GetFullPathFromCacheAsync(string envelopeId, string outlookAccount)
        {
            return Channel.GetFullPathFromCacheAsync(envelopeId, outlookAccount);
        }

        public Task<RequestResult<List<InstallerPackageInfo>>> GetVersionsForUpdateAsync(string url)
        {
            return Channel.GetVersionsForUpdateAsync(url);
        }

        public Task<RequestResult<string>> DownloadInstallerAsync(string url, string fileName)
        {
            return Channel.DownloadInstallerAsync(url, fileName);
        }

        public Task<RequestResult<CachedWorkspacesInfo>> GetFavoriteWorkspacesAsync(string cabinetId, bool needLatestData)
        {
            return Channel.GetFavoriteWorkspacesAsync(cabinetId, needLatestData);
        }

        public Task<RequestResult<CachedWorkspacesInfo>> GetRecentWorkspacesAsync(string cabinetId, bool needLatestData)
        {
            return Channel.GetRecentWorkspacesAsync(cabinetId, needLatestData);
        }

        public Task<EmailExtract> GetEmailExtractByIdAsync(string id)
        {
            return Channel.GetEmailExtractByIdAsync(id);
        }

        public Task<bool> AddOrUpdateEmailExtractAsync(EmailExtract entity)
        {
            return Channel.AddOrUpdateEmailExtractAsync(entity);
        }

        public Task<RequestResult<FilterConfiguration>> GetFilterConfigurationAsync(string cabinetId)
        {
            return Channel.GetFilterConfigurationAsync(cabinetId);
        }

        public Task<RequestResult<CabinetInfo>> GetUserCabinetInfoAsync()
        {
            return Channel.GetUserCabinetInfoAsync();
        }

        public Task<RequestResult<bool>> SaveCabinetInfoAsync(CabinetInfo cabinetInfo)
        {
            return Channel.SaveCabinetInfoAsync(cabinetInfo);
        }

        public Task<RequestResult<LocationInfoResponse>> GetLocationInfoAsync(string envelopeId)
        {
            return Channel.GetLocationInfoAsync(envelopeId);
        }

        public Task<RequestResult<ConversationInfoResponseList>> GetConversationInfoAsync(ConversationInfoRequest request)
        {
            return Channel.GetConversationInfoAsync(request);
        }

        public Task<bool> ExcludeConversationFromConversationFilingAsync(FilingExclusionRequest request)
        {
            return Channel.ExcludeConversationFromConversationFilingAsync(request);
        }

        public Task<bool> ExcludeMessageFromConversationFilingAsync(FilingExclusionRequest request)
        {
            return Channel.ExcludeMessageFromConversationFilingAsync(request);
        }

        public Task<bool> DeleteConversationFromConversationExclusionAsync(FilingExclusionRequest request)
        {
            return Channel.DeleteConversationFromConversationExclusionAsync(request);
        }

        public Task<bool> DeleteMessageFromConversationExclusionAsync(FilingExclusionRequest request)
        {
            return Channel.DeleteMessageFromConversationExclusionAsync(request);
        }

        public Task<bool> LoadPinnedLocationsAsync(List<string> cabinetIds)
        {
            // The whole list of cabinet ids goes in one message, so the binding's message size
            // limit applies to it as well.
            return Channel.LoadPinnedLocationsAsync(cabinetIds);
        }

        public Task<RequestResult<bool>> HandlePinningRequestAsync(PinRequest pinRequest)
        {
            return Channel.HandlePinningRequestAsync(pinRequest);
        }

        public Task<RequestResult<string>> GetLatestDocumentIdAsync(string internetMessageId)
        {
            return Channel.GetLatestDocumentIdAsync(internetMessageId);
        }

        public Task<OutlookItemState> GetOutlookItemStateByIdAsync(Guid id)
        {
            return Channel.GetOutlookItemStateByIdAsync(id);
        }

        public Task<bool> AddOrUpdateOutlookItemStateAsync(OutlookItemState entity)
        {
            return Channel.AddOrUpdateOutlookItemStateAsync(entity);
        }

        public Task<bool> RemoveOutlookItemStateAsync(Guid id)
        {
            return Channel.RemoveOutlookItemStateAsync(id);
        }

        public Task<ConversationFilingExclusionSendingItemData> GetFilingExclusionSendingItemDataByIdAsync(Guid id)
        {
            return Channel.GetFilingExclusionSendingItemDataByIdAsync(id);
        }

        public Task<List<ConversationFilingExclusionSendingItemData>> GetAllFilingExclusionSendingItemDataAsync()
        {
            return Channel.GetAllFilingExclusionSendingItemDataAsync();
        }

        public Task<bool> AddOrUpdateFilingExclusionSendingItemDataAsync(ConversationFilingExclusionSendingItemData entity)
        {
            return Channel.AddOrUpdateFilingExclusionSendingItemDataAsync(entity);
        }

        public Task<bool> DeleteFilingExclusionSendingItemDataByIdAsync(Guid id)
        {
            return Channel.DeleteFilingExclusionSendingItemDataByIdAsync(id);
        }

        public Task<bool> DeleteAllFilingExclusionSendingItemDataAsync()
        {
            // Like every method of the class, this one only forwards; the client itself keeps no
            // state besides its channel.
            return Channel.DeleteAllFilingExclusionSendingItemDataAsync();
        }
    }
}
