/*
 * Defines the WCF service contract through which clients ask for cabinets, repositories, filing
 * locations, workspaces and installer packages, and through which they file mail items and read or
 * store filing, exclusion and item-state records. Every operation is task-based. Lookups that can
 * fail softly return a RequestResult wrapper, while the record-store calls return plain entities
 * or a bool. The four using aliases bind CabinetInfo, EchoingServiceFault, HostInfo and
 * StorageItemInfo to the client contracts models, so those exact types cross the service boundary.
 * The null default on indexPropertyName is a C# compile-time default, so it applies only to
 * callers that compile against this interface.
 */
namespace ZentaNor.LorsaZa.Application.Service
{
    using ZentaNor.LorsaZa.Common.Infrastructure;
    using ZentaNor.LorsaZa.Common.Models;
    using ZentaNor.LorsaZa.Common.Models.ConversationFiling;
    using ZentaNor.LorsaZa.Common.Models.DbCollections;
    using ZentaNor.Rest.Client.DTO;
    using System;
    using System.Collections.Generic;
    using System.ServiceModel;
    using System.Threading.Tasks;
    using CabinetInfo = ZentaNor.Client.Common.Contracts.Models.CabinetInfo;
    using EchoingServiceFault = ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault;
    using HostInfo = ZentaNor.Client.Common.Contracts.Models.HostInfo;
    using StorageItemInfo = ZentaNor.Client.Common.Contracts.Models.StorageItemInfo;

    /// <summary>
    /// Each member carries OperationContract and a FaultContract for EchoingServiceFault, so
    /// clients can catch FaultException&lt;EchoingServiceFault&gt; as a typed fault. None of the
    /// attributes sets a Name, so a new operation needs a method name that no other member uses.
    /// </summary>
    [ServiceContract]
    public interface ILorsaZaCommunicationService
    {
        // ************* CONTAINER METHODS ***********************
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        Task<RequestResult<List<StorageItemInfo>>> GetCabinetsAsync();

        /// <summary>
        /// Turns a SelectionResult into a single FilingLocation wrapped in RequestResult, rather
        /// than into a list like the neighbouring container calls.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        Task<RequestResult<FilingLocation>> GetContainerInformationAsync(SelectionResult selectionInfo);

        /// <summary>
        /// Returns the same StorageItemInfo element type as GetCabinetsAsync, so callers can handle
        /// cabinets and repositories with shared code.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        Task<RequestResult<List<StorageItemInfo>>> GetRepositoriesAsync();

        /// <summary>
        /// The request object carries all of the inputs, and PredictedSearchData is returned inside
        /// RequestResult, so a failed prediction can be reported without a fault.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        Task<RequestResult<PredictedSearchData>> GetPredictedFilingLocationsAsync(FilingLocationsRequest request);

        /// <summary>
        /// Pairs MessageByLocationsRequest with MessageByLocationsResponse. Unlike its neighbours,
        /// it does not reuse FilingLocationsResponse.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        Task<RequestResult<MessageByLocationsResponse>> GetFilingLocationsForMessageAsync(MessageByLocationsRequest request);

        /// <summary>
        /// Shares the FilingLocationsResponse type for its result, although it takes its own
        /// QuickSearchLocationsRequest.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        Task<RequestResult<FilingLocationsResponse>> GetQuickSearchLocationsAsync(QuickSearchLocationsRequest request);

        // ************* FILING METHODS ***********************
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        Task<bool> FileItemsAsync(List<FilingData> filingDataCollection);

        /// <summary>
        /// Returns a bare List&lt;FileItemResult&gt; keyed by a Guid instead of a RequestResult
        /// wrapper, so any failure reaches the caller only as a fault or through the list contents.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        Task<List<FileItemResult>> GetFilingResultsByIdAsync(Guid id);

        /// <summary>
        /// HostInfo resolves through the alias to the client contracts model, not to a type from
        /// the other imported namespaces.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        Task<HostInfo> GetCurrentHostInfoAsync();

        /// <summary>
        /// The result elements have the same type as the parameter, so any returned child can be
        /// passed straight back in to walk one level deeper.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        Task<RequestResult<List<FilingLocation>>> GetChildrenForContainerAsync(FilingLocation parentContainer);

        // filingData
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        Task<bool> AddOrUpdateOutlookItemInfoToDbAsync(FilingData filingData, string indexPropertyName = null);

        // filingData
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        Task<bool> UpdateFilingDataAsync(FilingData filingData, bool isSendAndFile);

        // filingData
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        Task<FilingData> GetFilingDataByIdAsync(Guid id);

        // filingData
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        Task<FilingData> GetFilingDataByInternetMessageIdAsync(string internetMessageId);

        // filingData
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        Task<IEnumerable<FilingData>> GetAllFilingDataByInternetMessageIdAsync(string internetMessageId);

        // filingData
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        Task<IEnumerable<FilingData>> GetAllFilingDataAsync();

        // filingData
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        Task<bool> DeleteFilingDataAsync(Guid id);

        // filingDataHistory
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        Task<FilingDataHistory> GetFilingDataHistoryByIdAsync(Guid id);

        // cabinetInfo
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        Task<string> GetDefaultCabinetId();

        // cabinetInfo
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        Task<bool> SetDefaultCabinetId(string cabinetId);

        /// <summary>
        /// Takes only an envelope id string. GetFullPathAsync, by contrast, takes a dedicated
        /// request object.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        Task<RequestResult<string>> GetFolderAncestryPath(string envelopeId);

        /// <summary>
        /// Carries its inputs in a FullPathRequest and returns the path as a string inside
        /// RequestResult.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        Task<RequestResult<string>> GetFullPathAsync(FullPathRequest fullPathRequest);

        /// <summary>
        /// Adds an outlookAccount argument next to the envelope id, so cached paths are looked up
        /// per account as well as per envelope.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        Task<RequestResult<string>> GetFullPathFromCacheAsync(string envelopeId, string outlookAccount);

        /// <summary>
        /// The caller supplies the source url on every call, and the contract holds no endpoint of
        /// its own.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        Task<RequestResult<List<InstallerPackageInfo>>> GetVersionsForUpdateAsync(string url);

        /// <summary>
        /// Takes both the url and the target file name, and returns a string inside RequestResult.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        Task<RequestResult<string>> DownloadInstallerAsync(string url, string fileName);

        /// <summary>
        /// needLatestData lets the caller choose between cached data and fresh data. The result
        /// type is named CachedWorkspacesInfo in either case.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        Task<RequestResult<CachedWorkspacesInfo>> GetFavoriteWorkspacesAsync(string cabinetId, bool needLatestData);

        /// <summary>
        /// Has the same shape as GetFavoriteWorkspacesAsync: a cabinet id, a freshness flag and a
        /// CachedWorkspacesInfo result.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        Task<RequestResult<CachedWorkspacesInfo>> GetRecentWorkspacesAsync(string cabinetId, bool needLatestData);

        // emailExtract
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        Task<EmailExtract> GetEmailExtractByIdAsync(string id);

        // emailExtract
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        Task<bool> AddOrUpdateEmailExtractAsync(EmailExtract entity);

        // filterConfiguration
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        Task<RequestResult<FilterConfiguration>> GetFilterConfigurationAsync(string cabinetId);

        /// <summary>
        /// Takes no arguments, so the cabinet returned depends on the calling user's context on the
        /// service side.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        Task<RequestResult<CabinetInfo>> GetUserCabinetInfoAsync();

        /// <summary>
        /// Returns RequestResult&lt;bool&gt;, so both the success flag and any wrapped error come
        /// back together.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        Task<RequestResult<bool>> SaveCabinetInfoAsync(CabinetInfo cabinetInfo);

        // ************************** LocationInfo
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        Task<RequestResult<LocationInfoResponse>> GetLocationInfoAsync(string envelopeId);

        // ********************** CONVERSATION FILING ************
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        Task<RequestResult<ConversationInfoResponseList>> GetConversationInfoAsync(ConversationInfoRequest request);

        /// <summary>
        /// This and the next three operations all take a FilingExclusionRequest. Two of them add
        /// exclusions, and two of them remove conversation or message exclusions.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        Task<bool> ExcludeConversationFromConversationFilingAsync(FilingExclusionRequest request);

        /// <summary>
        /// Works at message level, while ExcludeConversationFromConversationFilingAsync works on a
        /// whole conversation. Both take the same request type.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        Task<bool> ExcludeMessageFromConversationFilingAsync(FilingExclusionRequest request);

        /// <summary>
        /// Is the removal counterpart of ExcludeConversationFromConversationFilingAsync and reports
        /// its outcome only as a bool.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        Task<bool> DeleteConversationFromConversationExclusionAsync(FilingExclusionRequest request);

        /// <summary>
        /// Is the removal counterpart of ExcludeMessageFromConversationFilingAsync and takes the
        /// same FilingExclusionRequest.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        Task<bool> DeleteMessageFromConversationExclusionAsync(FilingExclusionRequest request);

        /// <summary>
        /// Accepts several cabinet ids in a single call and returns a plain bool, not a
        /// RequestResult.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        Task<bool> LoadPinnedLocations(List<string> cabinetIds);

        /// <summary>
        /// A single PinRequest carries the whole pin operation, and the result comes back as
        /// RequestResult&lt;bool&gt;.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        Task<RequestResult<bool>> HandlePinningRequest(PinRequest pinRequest);

        /// <summary>
        /// Looks up a document id by internet message id and returns it as a string inside
        /// RequestResult.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        Task<RequestResult<string>> GetLatestDocumentIdAsync(string internetMessageId);

        // *********************** SEND AND FILE ************
        // outlookItemState
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        Task<OutlookItemState> GetOutlookItemStateByIdAsync(Guid id);

        // outlookItemState
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        Task<bool> AddOrUpdateOutlookItemStateAsync(OutlookItemState entity);

        // outlookItemState
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        Task<bool> RemoveOutlookItemStateAsync(Guid id);

        //sendAndFileData
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        Task<ConversationFilingExclusionSendingItemData> GetFilingExclusionSendingItemDataByIdAsync(Guid id);

        //sendAndFileData
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        Task<IEnumerable<ConversationFilingExclusionSendingItemData>> GetAllFilingExclusionSendingItemDataAsync();

        //sendAndFileData
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        Task<bool> AddOrUpdateFilingExclusionSendingItemDataAsync(ConversationFilingExclusionSendingItemData entity);

        //sendAndFileData
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        Task<bool> DeleteFilingExclusionSendingItemDataByIdAsync(Guid id);

        //sendAndFileDatas
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        Task<bool> DeleteAllFilingExclusionSendingItemDataAsync();
    }
}
