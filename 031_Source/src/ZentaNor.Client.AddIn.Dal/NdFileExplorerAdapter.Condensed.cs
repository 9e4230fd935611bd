/*
 * Exposes the file-explorer operations of the add-in's data layer as thin wrappers. Every method
 * hands a lambda to the inherited Run helper. That lambda calls the client operation of the same
 * name with the method's own arguments, in the same order and unchanged. The class keeps no state
 * of its own, and apart from one id sequence that is turned into a list, no method checks or
 * reshapes its input. Because the lambdas capture the parameters, their values are read when Run
 * invokes the callback, not when the wrapper is entered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using ZentaNor.Client.AddIn.Dal.EchoingService;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.Splunk;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Rest.Contracts.Models.V2;

namespace ZentaNor.Client.AddIn.Dal
{
    public partial class NdFileExplorerAdapter : EchoingServiceAdapterBase, INdFileExplorerAdapter, IAreaAwareClass
    {
        /// <summary>
        /// The email address goes to the client exactly as given. Nothing here trims, lowercases or
        /// validates it, and the same holds for the other email-keyed lookups in this class.
        /// </summary>
        public OperationResult<List<RecentLocationStorageInfo>> GetSuggestiveRecentLocationsForEmailAddress(string emailAddress)
        {
            return this.Run(client => client.GetSuggestiveRecentLocationsForEmailAddress(emailAddress));
        }

        public OperationResult<NdProfileTemplate> GetLocationRetainedAttributes(string emailAddress, string locationId)
        {
            return this.Run(client => client.GetLocationRetainedAttributes(emailAddress, locationId));
        }

        /// <summary>
        /// The attribute list is captured by reference, so changes the caller makes to it before
        /// Run invokes the lambda are what the client sees. A null list or cabinetId is not
        /// rejected here.
        /// </summary>
        public OperationResult<RecentLocationStorageInfo> GetLastSuggestedWorkspace(string emailAddress, List<ProfileAttributeValue> workspaceAttributes, string cabinetId)
        {
            return this.Run(client => client.GetLastSuggestedWorkspace(emailAddress, workspaceAttributes, cabinetId));
        }

        /// <summary>
        /// This is a void wrapper, so the caller gets no value back and cannot read an outcome from
        /// this method. That is unlike the OperationResult-returning methods above.
        /// </summary>
        public void UpdateSuggestiveRecentLocation(RecentLocationStorageInfo recentLocationInfo, bool saveLocationWithProfile, string emailAddress)
        {
            this.Run(client => client.UpdateSuggestiveRecentLocation(recentLocationInfo, saveLocationWithProfile, emailAddress));
        }

        public void DeleteSuggestedRecentLocation(string id)
        {
            this.Run(client => client.DeleteSuggestedRecentLocation(id));
        }

        public void CopyContainerIdToClipboard(string id)
        {
            this.Run(client => client.CopyContainerIdToClipboard(id));
        }

        /// <summary>
        /// The version is not range-checked here, so 0 or a negative number reaches the client
        /// unchanged.
        /// </summary>
        public OperationResult<NdDocumentStat> SetOfficialVersion(string id, int version)
        {
            return this.Run(client => client.SetOfficialVersion(id, version));
        }

        /// <summary>
        /// A null versionNumber is forwarded as null rather than replaced with a default. The two
        /// boolean flags are passed separately, and the client decides how they combine.
        /// </summary>
        public OperationResult<DocumentInfo> GetDocumentInfo(string id, int? versionNumber, List<OptionalAttributes> optionalAttributes, bool isVersionSpecific, bool checkDocumentOrVersionIsDeleted)
        {
            return this.Run(client => client.GetDocumentInfo(id, versionNumber, optionalAttributes, isVersionSpecific, checkDocumentOrVersionIsDeleted));
        }

        public OperationResult<NdDocumentStat> UpdateVersionInfo(string documentId, int versionNumber, string description, string versionName)
        {
            return this.Run(client => client.UpdateVersionInfo(documentId, versionNumber, description, versionName));
        }

        /// <summary>
        /// Promote and Demote take identical arguments and differ only in the client operation they
        /// call. A stale latestVersionNumber from the caller is passed on as is.
        /// </summary>
        public OperationResult<DocumentInfo> Promote(string id, int latestVersionNumber, List<OptionalAttributes> optionalAttributes)
        {
            return this.Run(client => client.Promote(id, latestVersionNumber, optionalAttributes));
        }

        public OperationResult<DocumentInfo> Demote(string id, int latestVersionNumber, List<OptionalAttributes> optionalAttributes)
        {
            return this.Run(client => client.Demote(id, latestVersionNumber, optionalAttributes));
        }

        public void SaveDialogViewProperties(string viewTypeName, DialogVisualParameters dialogVisualParameters)
        {
            this.Run(client => client.SaveDialogViewProperties(viewTypeName, dialogVisualParameters));
        }

        /// <summary>
        /// This returns a bare DialogVisualParameters rather than an OperationResult, so the caller
        /// receives Run's result for this lambda with no status wrapper. The key is the same
        /// viewTypeName string that SaveDialogViewProperties takes.
        /// </summary>
        public DialogVisualParameters LoadDialogViewProperties(string viewTypeName)
        {
            return this.Run(client => client.LoadDialogViewProperties(viewTypeName));
        }

        public OperationResult<List<DocumentAttachment>> GetAttachments(string id, string operationId)
        {
            return this.Run(client => client.GetAttachments(id, operationId));
        }

        /// <summary>
        /// The load side wraps its result in OperationResult, while SaveAdvancedSearchProperties
        /// below is void. Only this direction gives the caller a result object.
        /// </summary>
        public OperationResult<AdvancedSearchParameters> LoadAdvancedSearchProperties(string cabinetId)
        {
            return this.Run(client => client.LoadAdvancedSearchProperties(cabinetId));
        }

        public void SaveAdvancedSearchProperties(string cabinetId, AdvancedSearchParameters advancedSearchParameters)
        {
            this.Run(client => client.SaveAdvancedSearchProperties(cabinetId, advancedSearchParameters));
        }

        public void CopyMultipleDocumentsIdsToClipboard(string ids)
        {
            this.Run(client => client.CopyMultipleDocumentsIdsToClipboard(ids));
        }

        public void SetDefaultNavigationLocation(string navigationLocation)
        {
            this.Run(client => client.SetDefaultNavigationLocation(navigationLocation));
        }

        public OperationResult SetMyDefaultSortScope(bool useSortByKey)
        {
            return this.Run(client => client.SetMyDefaultSortScope(useSortByKey));
        }

        /// <summary>
        /// All eight arguments are passed positionally in the order of the client method. skipToken
        /// and operationId are both strings, so reordering parameters in one signature without the
        /// other would swap them silently.
        /// </summary>
        public OperationResult<Tuple<string, List<StorageItemInfo>>> GetWorkspaceContent(StorageItemInfo storageItem, string documentTypeFilter, bool loadEmailAttributes, bool foldersOnly, WorkspacesViewTypes viewType, SortingInfo sortingInfo, string skipToken, string operationId)
        {
            return this.Run(client => client.GetWorkspaceContent(storageItem, documentTypeFilter, loadEmailAttributes, foldersOnly, viewType, sortingInfo, skipToken, operationId));
        }

        /// <summary>
        /// Takes only a string id and passes it to the client as given. Several methods here also
        /// accept a string named operationId.
        /// </summary>
        public void CancelOperation(string operationId)
        {
            this.Run(client => client.CancelOperation(operationId));
        }

        public OperationResult<StorageItemInfo> CreateFolder(string folderName, StorageItemInfo locationInfo, string cabinetId)
        {
            return this.Run(client => client.CreateFolder(folderName, locationInfo, cabinetId));
        }

        public OperationResult<List<NdDocumentPermission>> GetItemPermissions(StorageItemInfo itemInfo)
        {
            return this.Run(client => client.GetItemPermissions(itemInfo));
        }

        /// <summary>
        /// The null default is a C# optional parameter. It is compiled into each call site, so a
        /// caller that omits the version sends null to the client.
        /// </summary>
        public void CopyDocumentLinkToClipboard(string documentId, int? version = null)
        {
            this.Run(client => client.CopyDocumentLinkToClipboard(documentId, version));
        }

        public void CopyContainerLinkToClipboard(string containerId, StorageItemType containerType)
        {
            this.Run(client => client.CopyContainerLinkToClipboard(containerId, containerType));
        }

        public OperationResult<List<Tuple<string, List<StorageItemInfo>>>> GetHomeContent(string documentTypeFilter)
        {
            return this.Run(client => client.GetHomeContent(documentTypeFilter));
        }

        /// <summary>
        /// Takes the same two arguments as CopyContainerLinkToClipboard but returns the result of
        /// Run as a string instead of discarding it.
        /// </summary>
        public string GetContainerLink(string containerId, StorageItemType containerType)
        {
            return this.Run(client => client.GetContainerLink(containerId, containerType));
        }

        /// <summary>
        /// The client takes a List, so the sequence is materialised inside the lambda. It is
        /// enumerated each time Run invokes the callback, and a null documentIds throws
        /// ArgumentNullException from ToList at that moment rather than on entry.
        /// </summary>
        public void CopyGroupLinkToClopboard(IEnumerable<string> documentIds)
        {
            this.Run(client => client.CopyGroupLinkToClopboard(documentIds.ToList()));
        }

        /// <summary>
        /// The return type is written with its full namespace. That pins it to the
        /// Client.Common.Contracts.Models StorageItemInfo no matter which other imported namespaces
        /// are in scope.
        /// </summary>
        public OperationResult<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo> CreateDocumentCopy(CopyDocumentRequestData copyDocumentRequestData)
        {
            return this.Run(client => client.CreateDocumentCopy(copyDocumentRequestData));
        }

        public void SaveEmailLocationsMetadata(string emailId, List<LocationModel> locationsMetadata, bool treatAsOutgoing)
        {
            this.Run(client => client.SaveEmailLocationsMetadata(emailId, locationsMetadata, treatAsOutgoing));
        }

        /// <summary>
        /// The get returns ObtainEmailLocationsResult directly, while the save and delete around it
        /// are void. All three are keyed only by emailId.
        /// </summary>
        public ObtainEmailLocationsResult GetEmailLocationsMetadata(string emailId)
        {
            return this.Run(client => client.GetEmailLocationsMetadata(emailId));
        }

        public void DeleteEmailLocationsMetadata(string emailId)
        {
            this.Run(client => client.DeleteEmailLocationsMetadata(emailId));
        }

        public OperationResult<List<CustomProfileColumnInfo>> GetColumnsSettingForView(CustomColumnsViewType customColumnsViewType, VersionCustomColumnType versionCustomColumnType, bool includePathColumn)
        {
            return this.Run(client => client.GetColumnsSettingForView(customColumnsViewType, versionCustomColumnType, includePathColumn));
        }

        /// <summary>
        /// Takes the same three arguments as GetColumnsSettingForView above but returns a plain
        /// list rather than an OperationResult.
        /// </summary>
        public List<CustomProfileColumnInfo> GetDefaultColumnsForView(CustomColumnsViewType customColumnsViewType, VersionCustomColumnType versionCustomColumnType, bool includePathColumn)
        {
            return this.Run(client => client.GetDefaultColumnsForView(customColumnsViewType, versionCustomColumnType, includePathColumn));
        }        

        /// <summary>
        /// The four "recently" queries in this class share this exact parameter list and differ
        /// only in the client operation they call. The skiptoken and operationId strings pass
        /// through untouched.
        /// </summary>
        public OperationResult<Tuple<string, List<StorageItemInfo>>> GetRecentlyAccessedDocuments(string documentTypeFilter, bool loadEmailAttributes, SortingInfo sortingInfo, string skiptoken, string operationId)
        {
            return this.Run(client => client.GetRecentlyAccessedDocuments(documentTypeFilter, loadEmailAttributes, sortingInfo, skiptoken, operationId));
        }

        public OperationResult<MembershipModel> GetMembership(string operationId)
        {
            return this.Run(client => client.GetMembership(operationId));
        }

        public OperationResult<List<StorageItemInfo>> GetCabinets(string parentRepositoryId)
        {
            return this.Run(client => client.GetCabinets(parentRepositoryId));
        }

        public void RegisterDocumentEmailCopyAction(string documentId, int? documentVersion, string historyAction)
        {
            this.Run(client => client.RegisterDocumentEmailCopyAction(documentId, documentVersion, historyAction));
        }

        public void RegisterDocumentEmailLinkAction(string documentId, string historyAction)
        {
            this.Run(client => client.RegisterDocumentEmailLinkAction(documentId, historyAction));
        }

        public void SaveOutlookDocumentListParameters(OutlookDocumentListPanelVisualParameters param)
        {
            this.Run(client => client.SaveOutlookDocumentListParameters(param));
        }

        public OperationResult<List<DocumentContainer>> GetDocumenContainers(string documentId)
        {
            return this.Run(client => client.GetDocumenContainers(documentId));
        }

        public OperationResult<Tuple<string, List<StorageItemInfo>>> GetRecentlyOpenedDocuments(string documentTypeFilter, bool loadEmailAttributes, SortingInfo sortingInfo, string skiptoken, string operationId)
        {
            return this.Run(client => client.GetRecentlyOpenedDocuments(documentTypeFilter, loadEmailAttributes, sortingInfo, skiptoken, operationId));
        }

        /// <summary>
        /// Each logging method pairs a TargetProcessInfo with a content object and returns nothing.
        /// The caller gets no indication back from this wrapper.
        /// </summary>
        public void LogExceptionToSplunk(TargetProcessInfo targetProcessInfo, ExceptionInfo exceptionInfo)
        {
            this.Run(client => client.LogExceptionToSplunk(targetProcessInfo, exceptionInfo));
        }

        public void LogLocalBackupFileCreated(TargetProcessInfo targetProcessInfo, LocalBackupFileCreated content)
        {
            this.Run(client => client.LogLocalBackupFileCreated(targetProcessInfo, content));
        }

        public void LogTimeBenchmarkForAction(TargetProcessInfo targetProcessInfo, TimeBenchmarkContent content)
        {
            this.Run(client => client.LogTimeBenchmarkForAction(targetProcessInfo, content));
        }

        public void LogAddinLoadTime(TargetProcessInfo targetProcessInfo, AddinLoadTimeContent content)
        {
            this.Run(client => client.LogAddinLoadTime(targetProcessInfo, content));
        }

        /// <summary>
        /// count is not checked, so zero or a negative value is forwarded as is. The list comes
        /// back without an OperationResult wrapper.
        /// </summary>
        public List<DocumentVersionShortInfo> GetTopProcessedVersionsInfo(int count)
        {
            return this.Run(client => client.GetTopProcessedVersionsInfo(count));
        }

        /// <summary>
        /// count and skipToken are forwarded side by side. Any limit on page size is not enforced
        /// in this class.
        /// </summary>
        public OperationResult<Tuple<string, List<StorageItemInfo>>> GetCollaborationSpaces(string cabinetId, int count, string skipToken, SortingInfo sortingInfo, string operationId)
        {
            return this.Run(client => client.GetCollaborationSpaces(cabinetId, count, skipToken, sortingInfo, operationId));
        }

        public OperationResult<LocationsTree> GetDocumentLocationsTree(string id)
        {
            return this.Run(client => client.GetDocumentLocationsTree(id));
        }

        public OperationResult<ContainerPermission> GetUserPermission(string containerId, string operationId)
        {
            return this.Run(client => client.GetUserPermission(containerId, operationId));
        }

        public OperationResult<Tuple<string, List<StorageItemInfo>>> GetRecentlyEditedDocuments(string documentTypeFilter, bool loadEmailAttributes, SortingInfo sortingInfo, string skiptoken, string operationId)
        {
            return this.Run(client => client.GetRecentlyEditedDocuments(documentTypeFilter, loadEmailAttributes, sortingInfo, skiptoken, operationId));
        }

        public OperationResult<string> GetDocumentServiceRegion(string documentId)
        {
            return this.Run(client => client.GetDocumentServiceRegion(documentId));
        }

        public OperationResult<List<FlexStoreLocationInfo>> GetFlexStoreLocations(string repositoryId, string operationId)
        {
            return this.Run(client => client.GetFlexStoreLocations(repositoryId, operationId));
        }

        public OperationResult<SecuredLinkModel> GetSecuredLink(string documentId, string password, DateTime? expirationDate, bool? download, int? version, bool? @lock, bool? notifyMe)
        {
            return this.Run(client => client.GetSecuredLink(documentId, password, expirationDate, download, version, @lock, notifyMe));
        }

        public OperationResult<Tuple<string, List<StorageItemInfo>>> GetRecentlyAddedDocuments(string documentTypeFilter, bool loadEmailAttributes, SortingInfo sortingInfo, string skiptoken, string operationId)
        {
            return this.Run(client => client.GetRecentlyAddedDocuments(documentTypeFilter, loadEmailAttributes, sortingInfo, skiptoken, operationId));
        }

        /// <summary>
        /// Like the other cabinet-scoped queries, this forwards only the cabinet id and leaves its
        /// meaning to the client.
        /// </summary>
        public OperationResult<List<StorageItemInfo>> GetRecentWorkspaces(string cabinetId)
        {
            return this.Run(client => client.GetRecentWorkspaces(cabinetId));
        }
    }

}
