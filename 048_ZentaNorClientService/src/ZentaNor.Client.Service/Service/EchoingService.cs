/*
 * Exposes one WCF service object whose operations each pass their arguments to one of thirteen
 * collaborator objects held in public properties and return whatever that collaborator returns. No
 * operation checks, converts or caches anything itself. The constructor fills those properties
 * from the current injection container, so each operation relies on that step, or on code using
 * the public setters, having assigned the property it calls. The service behavior makes a single
 * instance serve concurrent calls on worker threads without the caller's synchronization context,
 * so every caller shares the same collaborator objects at the same time. Most calls go to the
 * echoing adapter or the file explorer adapter; the rest reach the cabinet, authentication, DLP,
 * logging, login, offline-mode and UI-state helpers.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling.WCF;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Infrastructure.ObtainDocument;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.ObtainDocument;
using ZentaNor.Client.Common.Contracts.Models.Search;
using ZentaNor.Client.Common.Contracts.Models.Splunk;
using ZentaNor.EmailManagement.AttachMatch.SplunkModels;
using ZentaNor.IoC.SimpleInjector;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Enums.V1;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Rest.Contracts.Models.V2;
using DlpRules = ZentaNor.Rest.Contracts.Enums.V2.DlpRules;
using GrantAccessRequestInfo = ZentaNor.Rest.Contracts.Models.V1.GrantAccessRequestInfo;
using ZentaNor.Client.COM.States;
using ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model;
using System.Threading.Tasks;
using NdUserInfo = ZentaNor.Rest.Client.DTO.NdUserInfo;
using NdRefreshTokenResponse = ZentaNor.Rest.Client.DTO.NdRefreshTokenResponse;
using NdSecurityTemplate = ZentaNor.Rest.Client.DTO.NdSecurityTemplate;
using SearchRequest = ZentaNor.Client.Common.Contracts.Models.SearchRequest;
using DlpRuleCheckResult = ZentaNor.Client.Common.Contracts.Models.DlpRuleCheckResult;

namespace ZentaNor.Client.Service
{
    /// <summary>
    /// DO NOT REMOVE Microsoft.Practices.EnterpriseLibrary.ExceptionHandling
    /// </summary>
    [ExceptionShielding("WCF Exception Shielding")]
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
    #pragma warning disable CS0618 // Type or member is obsolete
    public class EchoingService : IEchoingService
    {
        /// <summary>
        /// With one shared instance, this setup happens once for the instance rather than once per
        /// call. The properties are filled only when a current container exists and reports the
        /// echoing adapter as registered. Otherwise every property stays null until something
        /// assigns it through its setter, and any operation that uses a null property throws
        /// NullReferenceException.
        /// </summary>
        public EchoingService()
        {
            // Comparing with true makes a missing container, which yields null through the
            // null-conditional, behave the same as an unregistered adapter, so BuildUp is skipped
            // in both cases. Only the echoing adapter's registration is tested; the other twelve
            // types reach BuildUp without a check of their own.
            if (InjectionContainer.Current?.IsTypeRegistered<IEchoingServiceAdapter>() == true)
            {
                // Each entry pairs a service type with an action that casts the instance it
                // receives to that type and stores it in the matching property. An instance of
                // some other type passed for a key fails the cast with InvalidCastException. The
                // thirteen keys match the thirteen properties declared below one for one.
                InjectionContainer.Current?.BuildUp(new Dictionary<Type, Action<object>>
                {
                    {typeof(IEchoingServiceAdapter), instance => { EchoingServiceAdapter = (IEchoingServiceAdapter)instance; }},
                    {typeof(INdFileExplorerAdapter), instance => { NdFileExplorerAdapter = (INdFileExplorerAdapter)instance; }},
                    {typeof(ICabinetManagementAdapter), instance => { CabinetManagementAdapter = (ICabinetManagementAdapter)instance; }},
                    {typeof(IAuthenticationAdapter), instance => { AuthenticationAdapter = (IAuthenticationAdapter)instance; }},
                    {typeof(IEchoingClientFacade), instance => { EchoingClientFacade = (IEchoingClientFacade)instance; }},
                    {typeof(INotifyUploadFailedAdapter), instance => { NotifyUploadFailedAdapter = (INotifyUploadFailedAdapter)instance; }},
                    {typeof(ISplunkEventsPublisher), instance => { SplunkEventsPublisher = (ISplunkEventsPublisher)instance; }},
                    {typeof(IDlpRuleChecker), instance => { DlpRuleChecker = (IDlpRuleChecker)instance; }},
                    {typeof(ICabinetTreeStateAdapter), instance => { CabinetTreeStateAdapter = (ICabinetTreeStateAdapter)instance; }},
                    {typeof(ISaveAsDialogVisualSettings), instance => { SaveAsDialogVisualSettingsProxy = (ISaveAsDialogVisualSettings)instance; }},
                    {typeof(ILoginProvider), instance => { LoginProvider = (ILoginProvider)instance; }},
                    {typeof(IOfflineModeManager), instance => { OfflineModeManager = (IOfflineModeManager)instance; }},
                    {typeof(IPlatformConnectionStateProvider), instance => { PlatformConnectionStateProvider = (IPlatformConnectionStateProvider)instance; }}
                });
            }
        }

        /// <summary>
        /// Serves IsOfflineMode and SwitchOfflineMode. Like every collaborator here, it is the same
        /// object for all concurrent callers of this service.
        /// </summary>
        public IOfflineModeManager OfflineModeManager { get; set; }

        /// <summary>
        /// Receives the largest share of the operations: local echo records and their state, backup
        /// and attachment folders, saving and uploading, permissions, locks, email creation, and
        /// many boolean and string setting getters.
        /// </summary>
        public IEchoingServiceAdapter EchoingServiceAdapter { get; set; }

        /// <summary>
        /// Handles browsing and listing (home, recent, favorites, queries, search, workspace
        /// content), document and version details, lookups, clipboard copies, recent-location
        /// suggestions and saved view settings.
        /// </summary>
        public INdFileExplorerAdapter NdFileExplorerAdapter { get; set; }

        /// <summary>
        /// Backs the profile-attribute reads, cabinet info and metadata, security, profile and
        /// default templates, and adding workspaces to favorites or recent.
        /// </summary>
        public ICabinetManagementAdapter CabinetManagementAdapter { get; set; }

        /// <summary>
        /// Backs authentication state, token saving and exchange, user info lookups and both
        /// Authenticate overloads.
        /// </summary>
        public IAuthenticationAdapter AuthenticationAdapter { get; set; }

        /// <summary>
        /// Used only by OpenDocument, OpenDocuments and OpenReadOnlyAttachments, which pass their
        /// request objects through unchanged.
        /// </summary>
        public IEchoingClientFacade EchoingClientFacade { get; set; }

        /// <summary>
        /// Used only by ShowUploadError.
        /// </summary>
        public INotifyUploadFailedAdapter NotifyUploadFailedAdapter { get; set; }

        /// <summary>
        /// Used by CheckRule, BulkCheckRule, CheckRulesOffline and IsMipEnabled.
        /// </summary>
        public IDlpRuleChecker DlpRuleChecker { get; set; }

        /// <summary>
        /// Receives the five logging operations. Each one passes the caller's TargetProcessInfo
        /// together with the event content.
        /// </summary>
        public ISplunkEventsPublisher SplunkEventsPublisher { get; set; }

        /// <summary>
        /// Used by GetCabinetOpenState and UpdateCabinetOpenState, which call this adapter's
        /// GetOpenState and UpdateCabinetState.
        /// </summary>
        public ICabinetTreeStateAdapter CabinetTreeStateAdapter { get; set; }

        /// <summary>
        /// Read only through its SecurityTemplatesVisibilitySetting property, in
        /// GetSecurityTemplatesVisibilitySetting. It is registered under the
        /// ISaveAsDialogVisualSettings key.
        /// </summary>
        public ISaveAsDialogVisualSettings SaveAsDialogVisualSettingsProxy { get; set; }

        /// <summary>
        /// Used only by ShowLogin.
        /// </summary>
        public ILoginProvider LoginProvider { get; set; }

        /// <summary>
        /// Used only by IsIntegrationDisabled.
        /// </summary>
        public IPlatformConnectionStateProvider PlatformConnectionStateProvider { get; set; }

        /// <summary>
        /// The id string is forwarded unchanged and nothing here validates it, so a null or empty
        /// id reaches the file explorer adapter as given.
        /// </summary>
        public void CopyDocumentIdToClipboard(string id)
        {
            NdFileExplorerAdapter.CopyDocumentIdToClipboard(id);
        }

        /// <summary>
        /// Same pass-through as CopyDocumentIdToClipboard, here for a container id.
        /// </summary>
        public void CopyContainerIdToClipboard(string id)
        {
            NdFileExplorerAdapter.CopyContainerIdToClipboard(id);
        }

        /// <summary>
        /// The container type is forwarded along with the id. GetContainerLink below takes the same
        /// pair but returns the link instead of copying it.
        /// </summary>
        public void CopyContainerLinkToClipboard(string containerId, StorageItemType containerType)
        {
            NdFileExplorerAdapter.CopyContainerLinkToClipboard(containerId, containerType);
        }

        public string GetContainerLink(string containerId, StorageItemType containerType)
        {
            return NdFileExplorerAdapter.GetContainerLink(containerId, containerType);
        }

        /// <summary>
        /// Takes all ids as one string rather than a collection and forwards that string as is, so
        /// any separator format is left to the adapter.
        /// </summary>
        public void CopyMultipleDocumentsIdsToClipboard(string ids)
        {
            NdFileExplorerAdapter.CopyMultipleDocumentsIdsToClipboard(ids);
        }

        /// <summary>
        /// A null version is forwarded as null; no default version is chosen here.
        /// </summary>
        public void CopyDocumentLinkToClipboard(string envelopeId, int? version = null)
        {
            NdFileExplorerAdapter.CopyDocumentLinkToClipboard(envelopeId, version);
        }

        /// <summary>
        /// The sequence is forwarded without being enumerated, so a deferred query is first run
        /// inside the adapter.
        /// </summary>
        public void CopyGroupLinkToClopboard(IEnumerable<string> documentIds)
        {
            NdFileExplorerAdapter.CopyGroupLinkToClopboard(documentIds);
        }

        /// <summary>
        /// The adapter's result object is returned unchanged, failure included.
        /// </summary>
        public OperationResult<List<NdPathItem>> GetItemPath(StorageItemInfo storageItem)
        {
            return NdFileExplorerAdapter.GetItemPath(storageItem);
        }

        /// <summary>
        /// Names the user explicitly. The following overload leaves the choice of user to the
        /// adapter; both return the path string the adapter produces.
        /// </summary>
        public string CreateUniqueBackupFileForUser(string userId, string fileName)
        {
            return EchoingServiceAdapter.CreateUniqueBackupFileForUser(userId, fileName);
        }

        public string CreateUniqueBackupFileForCurrentUser(string fileName)
        {
            return EchoingServiceAdapter.CreateUniqueBackupFileForCurrentUser(fileName);
        }

        /// <summary>
        /// Keeps no flag of its own, so calling it more than once has whatever effect the adapter
        /// gives repeated starts.
        /// </summary>
        public void StartClearBackupFolderTimer()
        {
            EchoingServiceAdapter.StartClearBackupFolderTimer();
        }

        /// <summary>
        /// Cabinet metadata for an attribute list comes from the echoing adapter here, while
        /// GetProfileAttributes and GetCabinetMetadata use the cabinet management adapter.
        /// </summary>
        public OperationResult<NdDirectoryMetadata> GetMetadata(string cabinet, List<NdDocumentAttribute> attributes)
        {
            return EchoingServiceAdapter.GetMetadata(cabinet, attributes);
        }

        /// <summary>
        /// Getter half of a pair with SetDontShowStampConflictDialog. Both reach the same echoing
        /// adapter instance.
        /// </summary>
        public bool GetDontShowStampConflictDialog()
        {
            return EchoingServiceAdapter.GetDontShowStampConflictDialog();
        }

        public void SetDontShowStampConflictDialog(bool value)
        {
            EchoingServiceAdapter.SetDontShowStampConflictDialog(value);
        }

        /// <summary>
        /// Nullable result: a null behavior from the adapter is returned as null, and
        /// SetConflictDefaultBehavior forwards a null argument unchanged.
        /// </summary>
        public OnConflictBehavior? GetOnConflictDefaultBehavior()
        {
            return this.EchoingServiceAdapter.GetOnConflictDefaultBehavior();
        }

        public void SetConflictDefaultBehavior(OnConflictBehavior? defaultBehavior)
        {
            this.EchoingServiceAdapter.SetConflictDefaultBehavior(defaultBehavior);
        }

        /// <summary>
        /// Each tuple pairs a string with a list of storage items. The adapter builds the pairing,
        /// and this method returns it untouched.
        /// </summary>
        public OperationResult<List<Tuple<string, List<StorageItemInfo>>>> GetHomeContent(string documentTypeFilter)
        {
            return NdFileExplorerAdapter.GetHomeContent(documentTypeFilter);
        }

        /// <summary>
        /// Recent and favorite workspace lists are both scoped by cabinet id and served by the file
        /// explorer adapter.
        /// </summary>
        public OperationResult<List<StorageItemInfo>> GetRecentWorkspaces(string cabinetId)
        {
            return NdFileExplorerAdapter.GetRecentWorkspaces(cabinetId);
        }

        public OperationResult<List<StorageItemInfo>> GetFavoriteWorkspaces(string cabinetId)
        {
            return NdFileExplorerAdapter.GetFavoriteWorkspaces(cabinetId);
        }

        /// <summary>
        /// The four GetRecently operations share one parameter shape: a type filter, whether to
        /// load email attributes, sorting, a skip token and an optional operation id. Each forwards
        /// all five in the same order. CancelOperation sends operation ids to this same adapter.
        /// </summary>
        public OperationResult<Tuple<string, List<StorageItemInfo>>> GetRecentlyAccessedDocuments(
            string documentTypeFilter,
            bool loadEmailAttributes,
            SortingInfo sortingInfo,
            string skiptoken,
            string operationId = null)
        {
            return NdFileExplorerAdapter.GetRecentlyAccessedDocuments(documentTypeFilter, loadEmailAttributes, sortingInfo, skiptoken, operationId);
        }

        /// <summary>
        /// Same shape and adapter as GetRecentlyAccessedDocuments; only the adapter method differs.
        /// </summary>
        public OperationResult<Tuple<string, List<StorageItemInfo>>> GetRecentlyEditedDocuments(
            string documentTypeFilter,
            bool loadEmailAttributes,
            SortingInfo sortingInfo,
            string skiptoken,
            string operationId = null)
        {
            return NdFileExplorerAdapter.GetRecentlyEditedDocuments(documentTypeFilter, loadEmailAttributes, sortingInfo, skiptoken, operationId);
        }

        /// <summary>
        /// Same shape and adapter as GetRecentlyAccessedDocuments; only the adapter method differs.
        /// </summary>
        public OperationResult<Tuple<string, List<StorageItemInfo>>> GetRecentlyOpenedDocuments(
            string documentTypeFilter,
            bool loadEmailAttributes,
            SortingInfo sortingInfo,
            string skiptoken,
            string operationId = null)
        {
            return NdFileExplorerAdapter.GetRecentlyOpenedDocuments(documentTypeFilter, loadEmailAttributes, sortingInfo, skiptoken, operationId);
        }

        /// <summary>
        /// Same shape and adapter as GetRecentlyAccessedDocuments; only the adapter method differs.
        /// </summary>
        public OperationResult<Tuple<string, List<StorageItemInfo>>> GetRecentlyAddedDocuments(
            string documentTypeFilter,
            bool loadEmailAttributes,
            SortingInfo sortingInfo,
            string skiptoken,
            string operationId = null)
        {
            return NdFileExplorerAdapter.GetRecentlyAddedDocuments(documentTypeFilter, loadEmailAttributes, sortingInfo, skiptoken, operationId);
        }

        /// <summary>
        /// The parent is passed as a whole StorageItemInfo rather than an id.
        /// </summary>
        public OperationResult<List<StorageItemInfo>> GetDirectories(StorageItemInfo parentDirectory)
        {
            return NdFileExplorerAdapter.GetDirectories(parentDirectory);
        }

        /// <summary>
        /// Unlike the GetRecently operations, operationId has no default here, so every caller
        /// supplies it, even if only as null.
        /// </summary>
        public OperationResult<Tuple<string, List<StorageItemInfo>>> GetQueryContent(StorageItemInfo storageItem, string documentTypeFilter, bool loadEmailAttributes, bool foldersOnly, SortingInfo sortingInfo, string skipToken, string operationId)
        {
            return NdFileExplorerAdapter.GetQueryContent(storageItem, documentTypeFilter, loadEmailAttributes, foldersOnly, sortingInfo, skipToken, operationId);
        }

        /// <summary>
        /// The independent-process flag defaults to false and is forwarded together with the mode
        /// and the place where the obtain process started.
        /// </summary>
        public OperationResult<ObtainDocumentResult> ObtainDocument(StorageItemVersionInfo info, ObtainDocumentMode mode, ObtainProcessInitializedPlace obtainProcessInitializedPlace, bool isObtainingFormIndependentProcess = false)
        {
            return this.EchoingServiceAdapter.ObtainDocument(info, mode, obtainProcessInitializedPlace, isObtainingFormIndependentProcess);
        }

        /// <summary>
        /// Attachments are obtained through a separate adapter method that takes only the
        /// attachment info.
        /// </summary>
        public OperationResult<ObtainDocumentResult> ObtainDocumentAttachment(StorageItemAttacmentInfo info)
        {
            return this.EchoingServiceAdapter.ObtainDocumentAttachment(info);
        }

        /// <summary>
        /// Search takes foldersOnly before the type filter, while GetQueryContent takes it after
        /// loadEmailAttributes. The adapter call keeps Search's own order, so positional arguments
        /// must not be copied between the two.
        /// </summary>
        public OperationResult<Tuple<string, List<StorageItemInfo>>> Search(
            SearchRequest searchRequest,
            bool foldersOnly,
            string documentTypeFilter,
            bool loadEmailAttributes,
            SortingInfo sortingInfo,
            string skipToken,
            string operationId)
        {
            return NdFileExplorerAdapter.Search(searchRequest, foldersOnly, documentTypeFilter, loadEmailAttributes, sortingInfo, skipToken, operationId);
        }

        /// <summary>
        /// All five arguments are forwarded in order, including the defaults: isVersionSpecific
        /// true and checkDocumentOrVersionIsDeleted false.
        /// </summary>
        public OperationResult<DocumentInfo> GetDocumentInfo(string id, int? versionNumber = null, 
            List<OptionalAttributes> optionalAttributes = null, bool isVersionSpecific = true, bool checkDocumentOrVersionIsDeleted = false)
        {
            return this.NdFileExplorerAdapter.GetDocumentInfo(id, versionNumber, optionalAttributes, isVersionSpecific, checkDocumentOrVersionIsDeleted);
        }

        public OperationResult<LocationsTree> GetDocumentLocationsTree(string id)
        {
            return NdFileExplorerAdapter.GetDocumentLocationsTree(id);
        }

        /// <summary>
        /// clearCache defaults to false and is forwarded unchanged.
        /// </summary>
        public OperationResult<NdVersionInformation> GetVersionInfo(string documentId, int versionNumber, bool clearCache = false)
        {
            return NdFileExplorerAdapter.GetVersionInfo(documentId, versionNumber, clearCache);
        }

        /// <summary>
        /// Differs from GetEmailProfileAttributes only in the adapter method called. Both forward
        /// loadDefaultings, which defaults to false.
        /// </summary>
        public OperationResult<NdDirectoryMetadata> GetProfileAttributes(StorageItemInfo model, bool loadDefaultings = false)
        {
            return this.CabinetManagementAdapter.GetProfileAttributes(model, loadDefaultings);
        }

        public OperationResult<NdDirectoryMetadata> GetEmailProfileAttributes(StorageItemInfo model, bool loadDefaultings = false)
        {
            return this.CabinetManagementAdapter.GetEmailProfileAttributes(model, loadDefaultings);
        }

        /// <summary>
        /// Cabinet info and cabinet metadata are both fetched by id through the cabinet management
        /// adapter.
        /// </summary>
        public OperationResult<CabinetInfo> GetCabinetInfo(string id)
        {
            return this.CabinetManagementAdapter.GetCabinetInfo(id);
        }

        public OperationResult<CabinetMetadata> GetCabinetMetadata(string id)
        {
            return this.CabinetManagementAdapter.GetCabinetMetadata(id);
        }

        /// <summary>
        /// The adapter call puts orderBy before lookupCount, the reverse of this method's own
        /// parameter order. Example: GetLookups(r, 5, p, f, 20, o) forwards (r, 5, p, f, o, 20,
        /// false, null). A lookupCount of 0 is the default and is forwarded as 0.
        /// </summary>
        public OperationResult<List<LookupItem>> GetLookups(string repositoryId, int attributeId, string parentAttributeValue, string filter, int lookupCount = 0, NdLookupOrderByType? orderBy = null, bool includeClosedItems = false, string operationId = null)
        {
            return NdFileExplorerAdapter.GetLookups(repositoryId, attributeId, parentAttributeValue, filter, orderBy, lookupCount, includeClosedItems, operationId);
        }

        /// <summary>
        /// Calls the same adapter method name but passes the int page before orderBy, so it binds
        /// to the adapter overload with that parameter order. Nothing here converts between a page
        /// number and a count.
        /// </summary>
        public OperationResult<List<LookupItem>> GetLookupsByPage(string repositoryId, int attributeId, string parentAttributeValue, string filter, int page, NdLookupOrderByType? orderBy = null, bool includeClosedItems = false, string operationId = null)
        {
            return NdFileExplorerAdapter.GetLookups(repositoryId, attributeId, parentAttributeValue, filter, page, orderBy, includeClosedItems, operationId);
        }

        /// <summary>
        /// Fetches a single lookup entry by its value rather than a filtered list.
        /// </summary>
        public OperationResult<LookupItem> GetLookupItem(string repositoryId, int attributeId, string parentAttributeValue, string value)
        {
            return NdFileExplorerAdapter.GetLookupItem(repositoryId, attributeId, parentAttributeValue, value);
        }
        
        /// <summary>
        /// Setter half of the sort-by-key pair. IsDefaultSortByKey reads the setting through the
        /// same adapter.
        /// </summary>
        public OperationResult SetMyDefaultSortScope(bool useSortByKey)
        {
            return this.NdFileExplorerAdapter.SetMyDefaultSortScope(useSortByKey);
        }

        public OperationResult<bool> IsDefaultSortByKey()
        {
            return NdFileExplorerAdapter.IsDefaultSortByKey();
        }

        /// <summary>
        /// Identifies the workspace by parent and optional child attribute values.
        /// childAttributeValue defaults to null and is forwarded as null.
        /// </summary>
        public OperationResult<StorageItemInfo> AddWorkspaceToFavorites(string cabinetId, string parentAttributeValue, string childAttributeValue = null)
        {
            return this.CabinetManagementAdapter.AddWorkspaceToFavorites(cabinetId, parentAttributeValue, childAttributeValue);
        }

        /// <summary>
        /// Takes a workspace id, while AddWorkspaceToRecentByProfile below identifies the workspace
        /// by attribute values and returns its StorageItemInfo.
        /// </summary>
        public OperationResult AddWorkspaceToRecent(string cabinetId, string workspaceId, string operationId = null)
        {
            return CabinetManagementAdapter.AddWorkspaceToRecent(cabinetId, workspaceId, operationId);
        }

        public OperationResult<StorageItemInfo> AddWorkspaceToRecentByProfile(string cabinetId, string parentAttributeValue, string childAttributeValue = null, string operationId = null)
        {
            return CabinetManagementAdapter.AddWorkspaceToRecentByProfile(cabinetId, parentAttributeValue, childAttributeValue, operationId);
        }

        public string GetHostName()
        {
            return this.EchoingServiceAdapter.GetHostName();
        }

        /// <summary>
        /// Three echo-record lookups follow: by full file name here, by document id and version,
        /// and by local file path.
        /// </summary>
        public DocumentEchoInfo GetDocumentEchoInfo(string fullFileName)
        {
            return this.EchoingServiceAdapter.GetDocumentEchoInfo(fullFileName);
        }

        public DocumentEchoInfo GetDocumentEchoInfoByIdAndVersion(string documentId, int versionNumber)
        {
            return this.EchoingServiceAdapter.GetDocumentEchoInfoByIdAndVersion(documentId, versionNumber);
        }

        public DocumentEchoInfo ReadByLocalFileName(string filePath)
        {
            return EchoingServiceAdapter.ReadByLocalFileName(filePath);
        }

        /// <summary>
        /// Stamp location read and conflicted-location save both go through the echoing adapter.
        /// </summary>
        public StampLocation GetStampLocation()
        {
            return EchoingServiceAdapter.GetStampLocation();
        }

        public void SaveConflictedStampLocation(string fullFileName, StampLocation conflictedStampLocation)
        {
            EchoingServiceAdapter.SaveConflictedStampLocation(fullFileName, conflictedStampLocation);
        }

        /// <summary>
        /// Query and disable operations for authentication, both forwarded as is.
        /// </summary>
        public bool IsAuthenticationEnabled()
        {
            return this.AuthenticationAdapter.IsAuthenticationEnabled();
        }

        public void DisableAuthentication()
        {
            this.AuthenticationAdapter.DisableAuthentication();
        }

        /// <summary>
        /// Client id and secret are forwarded unchanged.
        /// </summary>
        public AuthenticationConfiguration GetAuthenticationConfiguration(string clientId, string clientSecret)
        {
            return this.AuthenticationAdapter.GetAuthenticationConfiguration(clientId, clientSecret);
        }

        /// <summary>
        /// The four ProcessSaveAccessToken overloads each call the matching SaveAccessToken
        /// overload. The Uri-only and PKCE versions return the adapter's bool. The versions that
        /// also take client credentials return nothing, so their outcome reaches the caller only as
        /// an exception.
        /// </summary>
        public bool ProcessSaveAccessToken(Uri redirectUri)
        {
            return this.AuthenticationAdapter.SaveAccessToken(redirectUri);
        }

        public bool ProcessSaveAccessToken(PkceAuthorizationData authorizationData)
        {
            return this.AuthenticationAdapter.SaveAccessToken(authorizationData);
        }

        /// <summary>
        /// Void variant: the result of the credentialed SaveAccessToken call is not passed back.
        /// </summary>
        public void ProcessSaveAccessToken(Uri redirectUri, string clientId, string clientSecret)
        {
            this.AuthenticationAdapter.SaveAccessToken(redirectUri, clientId, clientSecret);
        }

        public void ProcessSaveAccessToken(NdRefreshTokenResponse ndTokens, string clientId, string clientSecret)
        {
            this.AuthenticationAdapter.SaveAccessToken(ndTokens, clientId, clientSecret);
        }

        public string GetAuthenticatedUserName()
        {
            return this.AuthenticationAdapter.GetAuthenticatedUserName();
        }

        /// <summary>
        /// modified, allowClosedAttributes and operationId default to null and are forwarded as
        /// null. All seven arguments keep their order in the adapter call.
        /// </summary>
        public OperationResult<DocumentEchoInfo> CreateMessage(
            bool isCabinetDestination,
            string directoryId,
            DocumentInfo documentInfo,
            EmailMetadata messageInfo,
            DateTime? modified = null,
            bool? allowClosedAttributes = null,
            string operationId = null)
        {
            return EchoingServiceAdapter.CreateMessage(isCabinetDestination, directoryId, documentInfo, messageInfo, modified, allowClosedAttributes, operationId);
        }

        /// <summary>
        /// Same destination arguments as CreateMessage but without email metadata or a modified
        /// date.
        /// </summary>
        public OperationResult<DocumentEchoInfo> CreateDocumentForOutlookAttachment(bool isCabinetDestination, string directoryId, DocumentInfo documentInfo, bool? allowClosedAttributes = null, string operationId = null)
        {
            return this.EchoingServiceAdapter.CreateDocumentForOutlookAttachment(isCabinetDestination, directoryId, documentInfo, allowClosedAttributes, operationId);
        }

        /// <summary>
        /// All eight arguments go to the echoing adapter in their declared order. The permissions
        /// list and profile attributes travel with the email search data.
        /// </summary>
        public OperationResult<DuplicationSearchResult> SearchDuplicates(
            string cabinetId,
            StorageItemType directoryType,
            string directoryId,
            string parentWorkspaceId,
            EmailDuplicateSearchData emailDuplicateSearchData,
            List<ProfileAttribute> profileAttributes,
            List<NdDocumentPermission> permissions,
            string operationId = null)
        {
            return EchoingServiceAdapter.SearchDuplicates(cabinetId, directoryType, directoryId, parentWorkspaceId, emailDuplicateSearchData, profileAttributes, permissions, operationId);
        }

        /// <summary>
        /// previousOfficialVersion defaults to null. The local file name is forwarded together with
        /// the id and version.
        /// </summary>
        public OperationResult DeleteDocumentVersion(string id, int documentVersion, string localFileName, int? previousOfficialVersion = null)
        {
            return EchoingServiceAdapter.DeleteDocumentVersion(id, documentVersion, localFileName, previousOfficialVersion);
        }

        /// <summary>
        /// Returns nothing, so a failure can only surface as an exception, which the exception
        /// shielding attribute on the class processes under its named policy before a WCF caller
        /// sees it.
        /// </summary>
        public void SaveDocument(SaveDocumentParameters parameters)
        {
            this.EchoingServiceAdapter.SaveDocument(parameters);
        }

        public OperationResult DeleteEmailShell(string id)
        {
            return this.EchoingServiceAdapter.DeleteEmailShell(id);
        }

        public OperationResult DeleteDocument(string id)
        {
            return this.EchoingServiceAdapter.DeleteDocument(id);
        }

        /// <summary>
        /// Save and SaveContent both take a SaveModel and return an after-save command; they differ
        /// only in the adapter method called.
        /// </summary>
        public OperationResult<BaseAfterSaveCommand> Save(SaveModel saveModel)
        {
            return EchoingServiceAdapter.Save(saveModel);
        }

        /// <summary>
        /// freezeAcl is nullable and forwarded as given. The permissions collection is passed by
        /// reference, not copied here.
        /// </summary>
        public OperationResult UpdateDocumentPermissions(string envelopeId, ICollection<NdDocumentPermission> permissions, bool? freezeAcl)
        {
            return this.EchoingServiceAdapter.UpdateDocumentPermissions(envelopeId, permissions, freezeAcl);
        }
        
        public OperationResult UpdateContainerPermissions(string cabinetId, string containerId, ICollection<NdDocumentPermission> permissions)
        {
            return this.EchoingServiceAdapter.UpdateContainerPermissions(cabinetId, containerId, permissions);
        }

        public OperationResult<BaseAfterSaveCommand> SaveContent(SaveModel model)
        {
            return this.EchoingServiceAdapter.SaveContent(model);
        }

        /// <summary>
        /// Returns the adapter's string-and-bool pair unchanged.
        /// </summary>
        public Tuple<string, bool> SearchDocumentsByIdentifiersUrl(IEnumerable<string> identifiers)
        {
            return this.EchoingServiceAdapter.SearchDocumentsByIdentifiersUrl(identifiers);
        }

        /// <summary>
        /// All nine arguments are forwarded positionally, so when a parameter is added the order
        /// here must match the adapter's. The seven optional ones keep their defaults (raiseEvent
        /// true, the others false or null) unless the caller sets them.
        /// </summary>
        public void ProcessDocumentClosure(string fileName, bool doUpload,
            bool raiseEvent = true, bool resetIndependentProcessLocker = false,
            bool forceDeleteFileAfterClosing = false,
            bool deleteIfUploadFailed = false,
            int? previousOfficialVersion = null,
            bool setOfficialOnUpload = false,
            bool tryToWaitForFileUnlockingOnUpload = false)
        {
            this.EchoingServiceAdapter.ProcessDocumentClosure(fileName, doUpload, raiseEvent, resetIndependentProcessLocker, forceDeleteFileAfterClosing, deleteIfUploadFailed, previousOfficialVersion, setOfficialOnUpload, tryToWaitForFileUnlockingOnUpload);
        }

        /// <summary>
        /// Version list, official-version change and version-info update all go to the file
        /// explorer adapter.
        /// </summary>
        public OperationResult<NdVersionList> GetVersionsList(string documentId, string operationId = null)
        {
            return this.NdFileExplorerAdapter.GetVersionsList(documentId, operationId);
        }

        public OperationResult<NdDocumentStat> SetOfficialVersion(string id, int version)
        {
            return this.NdFileExplorerAdapter.SetOfficialVersion(id, version);
        }

        public OperationResult<NdDocumentStat> UpdateVersionInfo(string documentId, int versionNumber, string description, string versionName = null)
        {
            return this.NdFileExplorerAdapter.UpdateVersionInfo(documentId, versionNumber, description, versionName);
        }

        /// <summary>
        /// Promote and Demote share one shape: document id, latest version number and optional
        /// attributes, which default to null.
        /// </summary>
        public OperationResult<DocumentInfo> Promote(string id, int latestVersionNumber, List<OptionalAttributes> optionalAttributes = null)
        {
            return this.NdFileExplorerAdapter.Promote(id, latestVersionNumber, optionalAttributes);
        }

        public OperationResult<DocumentInfo> Demote(string id, int latestVersionNumber, List<OptionalAttributes> optionalAttributes = null)
        {
            return this.NdFileExplorerAdapter.Demote(id, latestVersionNumber, optionalAttributes);
        }

        /// <summary>
        /// Reports the adapter's answer for the full file name, with no file system check made
        /// here.
        /// </summary>
        public bool IsFileExistsInDatabase(string fullFileName)
        {
            return EchoingServiceAdapter.IsFileExistsInDatabase(fullFileName);
        }

        /// <summary>
        /// Returns nothing, so the caller gets no result for the update. The operation id defaults
        /// to null.
        /// </summary>
        public void UpdateRecentLocation(RecentLocationStorageInfo item, string operationId = null)
        {
            NdFileExplorerAdapter.UpdateRecentLocation(item, operationId);
        }

        public OperationResult<List<RecentLocationStorageInfo>> GetRecentLocations()
        {
            return NdFileExplorerAdapter.GetRecentLocations();
        }

        /// <summary>
        /// Suggestions are keyed by email address. The following methods read retained attributes,
        /// fetch the last suggested workspace, update a suggestion and delete one by id.
        /// </summary>
        public OperationResult<List<RecentLocationStorageInfo>> GetSuggestiveRecentLocationsForEmailAddress(string emailAddress)
        {
            return NdFileExplorerAdapter.GetSuggestiveRecentLocationsForEmailAddress(emailAddress);
        }

        public OperationResult<NdProfileTemplate> GetLocationRetainedAttributes(string emailAddress, string locationId)
        {
            return NdFileExplorerAdapter.GetLocationRetainedAttributes(emailAddress, locationId);
        }

        public OperationResult<RecentLocationStorageInfo> GetLastSuggestedWorkspace(string emailAddress, List<ProfileAttributeValue> workspaceAttributes, string cabinetId)
        {
            return NdFileExplorerAdapter.GetLastSuggestedWorkspace(emailAddress, workspaceAttributes, cabinetId);
        }

        public void UpdateSuggestiveRecentLocation(RecentLocationStorageInfo recentLocationInfo, bool saveLocationWithProfile, string emailAddress)
        {
            NdFileExplorerAdapter.UpdateSuggestiveRecentLocation(recentLocationInfo, saveLocationWithProfile, emailAddress);
        }

        public void DeleteSuggestedRecentLocation(string id)
        {
            NdFileExplorerAdapter.DeleteSuggestedRecentLocation(id);
        }

        /// <summary>
        /// Profile templates are saved and read per cabinet id through the echoing adapter.
        /// </summary>
        public void SaveRecentProfileTemplate(NdProfileTemplate profileTemplate, string cabinetId)
        {
            EchoingServiceAdapter.SaveRecentProfileTemplate(profileTemplate, cabinetId);
        }

        public NdProfileTemplate GetRecentProfileTemplate(string cabinetId)
        {
            return EchoingServiceAdapter.GetRecentProfileTemplate(cabinetId);
        }

        /// <summary>
        /// Tick counts are forwarded as long values without conversion. UpdateAccessedTimeTicks
        /// does the same for access times.
        /// </summary>
        public void UpdateWriteTimeTicks(string localFileName, long writeTicks)
        {
            EchoingServiceAdapter.UpdateWriteTimeTicks(localFileName, writeTicks);
        }

        public void UpdateAccessedTimeTicks(string localFileName, long accessedTicks)
        {
            EchoingServiceAdapter.UpdateAccessedTimeTicks(localFileName, accessedTicks);
        }

        /// <summary>
        /// View properties are saved and loaded by view type name. Both halves use the file
        /// explorer adapter.
        /// </summary>
        public void SaveDialogViewProperties(string viewTypeName, DialogVisualParameters dialogVisualParameters)
        {
            NdFileExplorerAdapter.SaveDialogViewProperties(viewTypeName, dialogVisualParameters);
        }

        public DialogVisualParameters LoadDialogViewProperties(string viewTypeName)
        {
            return this.NdFileExplorerAdapter.LoadDialogViewProperties(viewTypeName);
        }

        /// <summary>
        /// Backup and attachments folder paths come from the echoing adapter as plain strings.
        /// </summary>
        public string GetBackupFolder()
        {
            return EchoingServiceAdapter.GetBackupFolder();
        }

        public string GetAttachmentsFolder()
        {
            return EchoingServiceAdapter.GetAttachmentsFolder();
        }

        /// <summary>
        /// The operation id defaults to null and is forwarded.
        /// </summary>
        public OperationResult<List<DocumentAttachment>> GetAttachments(string id, string operationId = null)
        {
            return this.NdFileExplorerAdapter.GetAttachments(id, operationId);
        }

        /// <summary>
        /// The three Open operations go to the client facade, not the echoing adapter, and pass
        /// their request objects or lists unchanged.
        /// </summary>
        public void OpenDocument(ObtainDocumentWorkerRequest request)
        {
            this.EchoingClientFacade.OpenDocument(request);
        }

        public void OpenDocuments(List<ObtainDocumentWorkerRequest> requests)
        {
            this.EchoingClientFacade.OpenDocuments(requests);
        }

        public void OpenReadOnlyAttachments(List<ObtainDocumentWorkerRequest> attachmentRequests)
        {
            this.EchoingClientFacade.OpenReadOnlyAttachments(attachmentRequests);
        }

        /// <summary>
        /// Advanced search properties are loaded and saved per cabinet id.
        /// </summary>
        public OperationResult<AdvancedSearchParameters> LoadAdvancedSearchProperties(string cabinetId)
        {
            return NdFileExplorerAdapter.LoadAdvancedSearchProperties(cabinetId);
        }

        public void SaveAdvancedSearchProperties(string cabinetId, AdvancedSearchParameters advancedSearchParameters)
        {
            NdFileExplorerAdapter.SaveAdvancedSearchProperties(cabinetId, advancedSearchParameters);
        }

        /// <summary>
        /// Setter and getter for the default navigation location. The getter wraps its string in an
        /// OperationResult, while the setter returns nothing.
        /// </summary>
        public void SetDefaultNavigationLocation(string navigationLocation)
        {
            NdFileExplorerAdapter.SetDefaultNavigationLocation(navigationLocation);
        }

        public OperationResult<string> GetDefaultNavigationLocation()
        {
            return NdFileExplorerAdapter.GetDefaultNavigationLocation();
        }

        /// <summary>
        /// Cabinet settings come from the echoing adapter, not the cabinet management adapter.
        /// </summary>
        public OperationResult<NdCabinetSettings> GetCabinetSettings(string cabinetId)
        {
            return EchoingServiceAdapter.GetCabinetSettings(cabinetId);
        }

        public string CreateUniqueAttachmentByNameAndSource(CreateUniqueAttachmentRequest request)
        {
            return EchoingServiceAdapter.CreateUniqueAttachmentByNameAndSource(request);
        }

        /// <summary>
        /// Returns the adapter's wrapped user id, failure included.
        /// </summary>
        public OperationResult<string> GetCurrentUserId()
        {
            return this.EchoingServiceAdapter.GetCurrentUserId();
        }

        public OperationResult<MembershipModel> GetMembership(string operationId = null)
        {
            return this.NdFileExplorerAdapter.GetMembership(operationId);
        }

        /// <summary>
        /// Permissions come from the echoing adapter, while GetUserPermission below uses the file
        /// explorer adapter.
        /// </summary>
        public OperationResult<List<NdDocumentPermission>> GetItemPermissions(StorageItemInfo itemInfo)
        {
            return this.EchoingServiceAdapter.GetItemPermissions(itemInfo);
        }

        /// <summary>
        /// Sends the id to the file explorer adapter, the same adapter that receives the operation
        /// ids passed to the listing and search calls.
        /// </summary>
        public void CancelOperation(string operationId)
        {
            this.NdFileExplorerAdapter.CancelOperation(operationId);
        }

        public NavigationSettings GetNavigationSettings()
        {
            return this.EchoingServiceAdapter.GetNavigationSettings();
        }

        /// <summary>
        /// The view type set here is forwarded unchanged; GetWorkspaceContent takes a view type of
        /// the same enum.
        /// </summary>
        public void UpdateWorkspacesDefaultView(WorkspacesViewTypes workspaceViewType)
        {
            this.EchoingServiceAdapter.UpdateWorkspacesDefaultView(workspaceViewType);
        }

        /// <summary>
        /// Same as GetQueryContent except that viewType sits between foldersOnly and sortingInfo,
        /// and that order is kept in the adapter call.
        /// </summary>
        public OperationResult<Tuple<string, List<StorageItemInfo>>> GetWorkspaceContent(StorageItemInfo storageItem, string documentTypeFilter, bool loadEmailAttributes, bool foldersOnly, WorkspacesViewTypes viewType, SortingInfo sortingInfo, string skipToken, string operationId)
        {
            return this.NdFileExplorerAdapter.GetWorkspaceContent(storageItem, documentTypeFilter, loadEmailAttributes, foldersOnly, viewType, sortingInfo, skipToken, operationId);
        }

        public OperationResult<StorageItemInfo> CreateFolder(string folderName, StorageItemInfo locationInfo, string cabinetId)
        {
            return NdFileExplorerAdapter.CreateFolder(folderName, locationInfo, cabinetId);
        }

        public UserInfo GetAuthenticatedUserInfo()
        {
            return this.AuthenticationAdapter.GetAuthenticatedUserInfo();
        }
        
        /// <summary>
        /// Uri-and-credentials overload. GetUserInfo(string accessToken) further down takes a token
        /// instead.
        /// </summary>
        public NdUserInfo GetUserInfo(Uri redirectUri, string clientId, string clientSecret)
        {
            return this.AuthenticationAdapter.GetUserInfo(redirectUri, clientId, clientSecret);
        }

        /// <summary>
        /// Returns the adapter's string as is, which may be whatever the adapter yields when no
        /// path can be built.
        /// </summary>
        public string TryBuildWorkspaceNavigationPath(NdDirectoryMetadata metaData)
        {
            return this.EchoingServiceAdapter.TryBuildWorkspaceNavigationPath(metaData);
        }

        public OperationResult SetDocumentProfile(string id, List<ProfileAttribute> attributes)
        {
            return this.EchoingServiceAdapter.SetDocumentProfile(id, attributes);
        }

        /// <summary>
        /// Creates the copy through the file explorer adapter.
        /// TryRunProcessDocumentClosureForCopiedDocument then takes the original and copy file
        /// names and goes to the echoing adapter.
        /// </summary>
        public OperationResult<StorageItemInfo> CreateDocumentCopy(CopyDocumentRequestData copyDocumentRequestData)
        {
            return this.NdFileExplorerAdapter.CreateDocumentCopy(copyDocumentRequestData);
        }

        public void TryRunProcessDocumentClosureForCopiedDocument(string originalFileName, string copyFileName)
        {
            this.EchoingServiceAdapter.TryRunProcessDocumentClosureForCopiedDocument(originalFileName, copyFileName);
        }

        /// <summary>
        /// Email location metadata is saved, read and deleted by email id. treatAsOutgoing is
        /// forwarded with the save.
        /// </summary>
        public void SaveEmailLocationsMetadata(string emailId, List<LocationModel> locationsMetadata, bool treatAsOutgoing)
        {
            this.NdFileExplorerAdapter.SaveEmailLocationsMetadata(emailId, locationsMetadata, treatAsOutgoing);
        }

        public ObtainEmailLocationsResult GetEmailLocationsMetadata(string emailId)
        {
            return this.NdFileExplorerAdapter.GetEmailLocationsMetadata(emailId);
        }

        public void DeleteEmailLocationsMetadata(string emailId)
        {
            this.NdFileExplorerAdapter.DeleteEmailLocationsMetadata(emailId);
        }

        public bool GetPromptFileEmails()
        {
            return EchoingServiceAdapter.GetPromptFileEmails();
        }

        public bool GetDeleteEmailsFromOutlook()
        {
            return EchoingServiceAdapter.GetDeleteEmailsFromOutlook();
        }

        /// <summary>
        /// Hands the upload error model to the notify-upload-failed adapter.
        /// </summary>
        public void ShowUploadError(UploadErrorModel uploadErrorModel)
        {
            this.NotifyUploadFailedAdapter.ShowUploadError(uploadErrorModel);
        }

        public int GetMaxAllowedAttachmentNameLength()
        {
            return this.EchoingServiceAdapter.GetMaxAllowedAttachmentNameLength();
        }

        /// <summary>
        /// Configured columns come back wrapped in an OperationResult, while
        /// GetDefaultColumnsForView returns a bare list. Both forward includePathColumn, which
        /// defaults to false.
        /// </summary>
        public OperationResult<List<CustomProfileColumnInfo>> GetColumnsSettingForView(CustomColumnsViewType customColumnsViewType, VersionCustomColumnType versionCustomColumnType, bool includePathColumn = false)
        {
            return this.NdFileExplorerAdapter.GetColumnsSettingForView(customColumnsViewType, versionCustomColumnType, includePathColumn);
        }

        public List<CustomProfileColumnInfo> GetDefaultColumnsForView(CustomColumnsViewType customColumnsViewType, VersionCustomColumnType versionCustomColumnType, bool includePathColumn = false)
        {
            return this.NdFileExplorerAdapter.GetDefaultColumnsForView(customColumnsViewType, versionCustomColumnType, includePathColumn);
        }

        public string CreateUniqueFolderInAttachmentsFolder()
        {
            return this.EchoingServiceAdapter.CreateUniqueFolderInAttachmentsFolder();
        }

        /// <summary>
        /// The file list and archive name are forwarded, and the adapter's returned string is
        /// passed back.
        /// </summary>
        public string CreateZipArchive(List<string> files, string archiveName)
        {
            return EchoingServiceAdapter.CreateZipArchive(files, archiveName);
        }

        /// <summary>
        /// The setting getters from here on read one value each from the echoing adapter with no
        /// local fallback.
        /// </summary>
        public bool GetShowExtOutlookFeatures()
        {
            return EchoingServiceAdapter.GetShowExtOutlookFeatures();
        }

        public bool GetAllowFolderViewUpdate()
        {
            return EchoingServiceAdapter.GetAllowFolderViewUpdate();
        }

        public RetainProfileAttributeMode GetRetainProfileAttributesMode()
        {
            return this.EchoingServiceAdapter.GetRetainProfileAttributesMode();
            
        }

        public bool GetShowCompareDocuments()
        {
            return this.EchoingServiceAdapter.GetShowCompareDocuments();
        }

        /// <summary>
        /// Both renames pass the original name together with the new one. The document rename takes
        /// an id, the container rename a whole StorageItemInfo.
        /// </summary>
        public OperationResult<bool> RenameDocument(string id, string originalDocumentName, string newDocumentName)
        {
            return this.EchoingServiceAdapter.RenameDocument(id, originalDocumentName, newDocumentName);
        }

        public OperationResult<bool> RenameContainer(StorageItemInfo itemInfo, string originalName, string newName)
        {
            return this.EchoingServiceAdapter.RenameContainer(itemInfo, originalName, newName);
        }

        /// <summary>
        /// All seven attachment fields, including the nullable creation date and the initial state,
        /// are forwarded in order.
        /// </summary>
        public DocumentAttachmentEchoInfo RegisterUniqueDocumentAttachment(string documentId, string attachmentName, string attachmentExtension, string description, string type, DateTime? attachmentCreationDate, EchoingFileState attachmentState)
        {
            return this.EchoingServiceAdapter.RegisterUniqueDocumentAttachment(documentId, attachmentName, attachmentExtension, description, type, attachmentCreationDate, attachmentState);
        }

        /// <summary>
        /// Attachment operations below are addressed by the attachment path, except the upload,
        /// which takes the whole echo info object.
        /// </summary>
        public void DeleteDocumentAttachment(string documentAttachmentPath)
        {
            this.EchoingServiceAdapter.DeleteDocumentAttachment(documentAttachmentPath);
        }

        public void UploadDocumentAttachment(DocumentAttachmentEchoInfo documentAttachmentEchoInfo)
        {
            this.EchoingServiceAdapter.UploadDocumentAttachment(documentAttachmentEchoInfo);
        }
        
        public DocumentAttachmentEchoInfo ReadDocumentAttachment(string documentAttachmentPath)
        {
            return this.EchoingServiceAdapter.ReadDocumentAttachment(documentAttachmentPath);
        }

        public void UpdateAttachmentState(string documentAttachmentPath, EchoingFileState attachmentState)
        {
            this.EchoingServiceAdapter.UpdateAttachmentState(documentAttachmentPath, attachmentState);
        }

        public void UpdateAttachmentLastUsedDate(string documentAttachmentPath, long attachmentLastUsedDate)
        {
            this.EchoingServiceAdapter.UpdateAttachmentLastUsedDate(documentAttachmentPath, attachmentLastUsedDate);
        }

        /// <summary>
        /// Uri overload. Authenticate(PkceAuthorizationData) further down uses PKCE data instead.
        /// </summary>
        public bool Authenticate(Uri redirectUri)
        {
            return this.AuthenticationAdapter.Authenticate(redirectUri);
        }

        /// <summary>
        /// Repositories are listed first, then cabinets under one repository id.
        /// </summary>
        public OperationResult<List<StorageItemInfo>> GetRepositories()
        {
            return this.NdFileExplorerAdapter.GetRepositories();
        }

        public OperationResult<List<StorageItemInfo>> GetCabinets(string parentRepositoryId)
        {
            return this.NdFileExplorerAdapter.GetCabinets(parentRepositoryId);
        }

        /// <summary>
        /// Separate adapter method from GetDocumentEchoInfo, though both take a file path string.
        /// </summary>
        public DocumentEchoInfo GetFreshDocumentEchoInfo(string filePath)
        {
            return this.EchoingServiceAdapter.GetFreshDocumentEchoInfo(filePath);
        }

        /// <summary>
        /// Short metadata, security templates and profile templates all come from the cabinet
        /// management adapter by cabinet id.
        /// </summary>
        public OperationResult<ShortCabinetMetadata> GetShortCabinetMetadata(string cabinetId)
        {
            return this.CabinetManagementAdapter.GetShortCabinetMetadata(cabinetId);
        }

        public OperationResult<List<NdSecurityTemplate>> GetSecurityTemplates(string cabinetId)
        {
            return this.CabinetManagementAdapter.GetSecurityTemplates(cabinetId);
        }

        public OperationResult<List<NdProfileTemplate>> GetProfileTemplates(string cabinetId)
        {
            return this.CabinetManagementAdapter.GetProfileTemplates(cabinetId);
        }

        /// <summary>
        /// The user id, local path and new state are forwarded, and the adapter's updated echo info
        /// is returned.
        /// </summary>
        public OperationResult<DocumentEchoInfo> UpdateDocumentState(string userId, string localPath, EchoingFileState state)
        {
            return this.EchoingServiceAdapter.UpdateDocumentState(userId, localPath, state);
        }

        public OperationResult<bool> CheckForCabinetWithWorkspaces()
        {
            return this.NdFileExplorerAdapter.CheckForCabinetWithWorkspaces();
        }

        public OperationResult<string> GetCurrentUserPrimaryCabinetId()
        {
            return this.NdFileExplorerAdapter.GetCurrentUserPrimaryCabinetId();
        }

        /// <summary>
        /// Returns the adapter's Task without awaiting it, so an exception from the adapter
        /// surfaces to whoever awaits the returned task.
        /// </summary>
        public Task CreateEmailWithDocumentsLinks(List<DocumentLinkInfo> documentLinksInfo)
        {
            return this.EchoingServiceAdapter.CreateEmailWithDocumentsLinks(documentLinksInfo);
        }

        /// <summary>
        /// Synchronous email creation with attachments. The next method adds link info alongside
        /// them.
        /// </summary>
        public void CreateEmailWithDocumentsAttachments(List<EmailDocumentAttachmentInfo> documentsInfo)
        {
            this.EchoingServiceAdapter.CreateEmailWithDocumentsAttachments(documentsInfo);
        }

        public void CreateEmailWithDocumentsAttachmentsAndLinks(List<EmailDocumentAttachmentInfo> documentsInfo, List<DocumentLinkInfo> documentLinksInfo)
        {
            this.EchoingServiceAdapter.CreateEmailWithDocumentsAttachmentsAndLinks(documentsInfo, documentLinksInfo);
        }

        /// <summary>
        /// Grant-access info by resource id here, and by workspace attribute values in the next
        /// method.
        /// </summary>
        public OperationResult<GrantAccessRequestInfo> GetGrantAccessRequestInfo(string resourceId, string operationId = null)
        {
            return this.EchoingServiceAdapter.GetGrantAccessRequestInfo(resourceId, operationId);
        }

        public OperationResult<GrantAccessRequestInfo> GetWorkspaceGrantAccessRequestInfo(string cabinetId, string parentAttributeValue, string childAttributeValue = null)
        {
            return this.EchoingServiceAdapter.GetWorkspaceGrantAccessRequestInfo(cabinetId, parentAttributeValue, childAttributeValue);
        }

        /// <summary>
        /// Sets the independent-process locker state for a file. ProcessDocumentClosure can reset
        /// it through its resetIndependentProcessLocker flag.
        /// </summary>
        public void UpdateIndependentProcessLocker(string fileName, bool independentProcessLockerState)
        {
            this.EchoingServiceAdapter.UpdateIndependentProcessLocker(fileName, independentProcessLockerState);
        }

        /// <summary>
        /// GetItemInfo and GetStorageItemInfo take the same id-and-type pair but call different
        /// adapter methods with different result types.
        /// </summary>
        public OperationResult<NdDocumentInformation> GetItemInfo(string id, StorageItemType storageItemType)
        {
            return this.EchoingServiceAdapter.GetItemInfo(id, storageItemType);
        }

        public OperationResult<StorageItemInfo> GetStorageItemInfo(string id, StorageItemType storageItemType)
        {
            return EchoingServiceAdapter.GetStorageItemInfo(id, storageItemType);
        }

        public void ForceCloseAttachment(string fileName)
        {
            this.EchoingServiceAdapter.ForceCloseAttachment(fileName);
        }

        /// <summary>
        /// Each logging operation hands its TargetProcessInfo and content straight to the events
        /// publisher and returns nothing.
        /// </summary>
        public void LogExceptionToSplunk(TargetProcessInfo targetProcessInfo, ExceptionInfo exceptionInfo)
        {
            SplunkEventsPublisher.LogException(targetProcessInfo, exceptionInfo);
        }

        public void LogLocalBackupFileCreated(TargetProcessInfo targetProcessInfo, LocalBackupFileCreated content)
        {
            SplunkEventsPublisher.LogLocalBackupFileCreated(targetProcessInfo, content);
        }

        public void LogTimeBenchmarkForAction(TargetProcessInfo targetProcessInfo, TimeBenchmarkContent content)
        {
            SplunkEventsPublisher.LogTimeBenchmarkForAction(targetProcessInfo, content);
        }

        /// <summary>
        /// Outlook panel parameters are read and saved through the file explorer adapter.
        /// </summary>
        public OutlookDocumentListPanelVisualParameters GetOutlookDocumentListVisualParameters()
        {
            return NdFileExplorerAdapter.GetOutlookDocumentListVisualParameters();
        }

        public void SaveOutlookDocumentListParameters(OutlookDocumentListPanelVisualParameters param)
        {
            NdFileExplorerAdapter.SaveOutlookDocumentListParameters(param);
        }

        public List<string> GetAllAvailableForOpeningExtensions()
        {
            return NdFileExplorerAdapter.GetAllAvailableForOpeningExtensions();
        }

        /// <summary>
        /// allowClosed defaults to null and is forwarded. SetContainerInfo takes a StorageItemInfo
        /// in place of an id and returns document information.
        /// </summary>
        public OperationResult SetDocumentInfo(string id, List<ProfileAttribute> profile, string name, bool? allowClosed = null)
        {
            return EchoingServiceAdapter.SetDocumentInfo(id, profile, name, allowClosed);
        }

        public OperationResult<NdDocumentInformation> SetContainerInfo(StorageItemInfo itemInfo, List<ProfileAttribute> profile, string name)
        {
            return EchoingServiceAdapter.SetContainerInfo(itemInfo, profile, name);
        }

        /// <summary>
        /// version is a string here, unlike the int versions elsewhere. It is forwarded with the
        /// API version and the operation id.
        /// </summary>
        public OperationResult<DocumentPreviewResponse> GetDocumentPreviewUrl(string id, string version, ApiVersion apiVersion, string operationId = null)
        {
            return EchoingServiceAdapter.GetDocumentPreviewUrl(id, version, apiVersion,operationId);
        }

        public OperationResult<UserInfo> GetUserInfoById(string userId)
        {
            return EchoingServiceAdapter.GetUserInfoById(userId);
        }

        public bool GetPreserveAttachmentMarkup()
        {
            return EchoingServiceAdapter.GetPreserveAttachmentMarkup();
        }

        /// <summary>
        /// The operation id defaults to null. The result lists default templates for the cabinet.
        /// </summary>
        public OperationResult<List<DefaultCabinetTemplate>> GetDefaultTemplate(string cabinetId, string operationId = null)
        {
            return CabinetManagementAdapter.GetDefaultTemplate(cabinetId, operationId);
        }

        public bool GetWordAllowBackgroundSaving()
        {
            return this.EchoingServiceAdapter.GetWordAllowBackgroundSaving();
        }

        /// <summary>
        /// Passes the email and the response type to the echoing adapter and returns nothing.
        /// </summary>
        public void RespondEmail(DocumentInfo email, EmailResponseType responseType)
        {
            this.EchoingServiceAdapter.RespondEmail(email, responseType);
        }

        /// <summary>
        /// Lock, Unlock and GetDocumentLockStatus all go through the echoing adapter by document
        /// id.
        /// </summary>
        public OperationResult Lock(string id, string comment)
        {
            return EchoingServiceAdapter.Lock(id, comment);
        }

        public OperationResult Unlock(string id)
        {
            return EchoingServiceAdapter.Unlock(id);
        }

        public OperationResult<LockInfoModel> GetDocumentLockStatus(string documentId)
        {
            return EchoingServiceAdapter.GetDocumentLockStatus(documentId);
        }

        /// <summary>
        /// Cabinet and repository ids for a document come from separate adapter calls.
        /// </summary>
        public OperationResult<string> GetDocumentCabinetId(string documentId)
        {
            return EchoingServiceAdapter.GetDocumentCabinetId(documentId);
        }

        public OperationResult<string> GetDocumentRepositoryId(string documentId)
        {
            return EchoingServiceAdapter.GetDocumentRepositoryId(documentId);
        }

        /// <summary>
        /// The operation id defaults to null and is forwarded.
        /// </summary>
        public OperationResult<SubContainersSearchInfo> GetSubContainersSearchInfo(string containerId, string operationId = null)
        {
            return NdFileExplorerAdapter.GetSubContainersSearchInfo(containerId, operationId);
        }

        public OperationResult<CabinetInfo> GetItemCabinet(StorageItemInfo model)
        {
            return NdFileExplorerAdapter.GetItemCabinet(model);
        }

        /// <summary>
        /// Returns the adapter's echo info for the document id unchanged.
        /// </summary>
        public NdDocumentEchoInfo GetNdDocumentInfo(string documentId)
        {
            return this.EchoingServiceAdapter.GetNdDocumentInfo(documentId);
        }

        public void LogAddinLoadTime(TargetProcessInfo targetProcessInfo, AddinLoadTimeContent content)
        {
            SplunkEventsPublisher.LogAddinLoadTime(targetProcessInfo, content);
        }

        public void LogEmailAttachmentSavingInfo(TargetProcessInfo targetProcessInfo, AttachMatchEventContent attachMatchEventContent)
        {
            SplunkEventsPublisher.LogEmailAttachmentSavingInfo(targetProcessInfo, attachMatchEventContent);
        }

        /// <summary>
        /// repositoryId defaults to null and is forwarded as null.
        /// </summary>
        public OperationResult<DlpRuleCheckResult> CheckRule(EnvelopeIdDescription envelopeId, DlpRules rule, string repositoryId = null)
        {
            return this.DlpRuleChecker.CheckRule(envelopeId, rule, repositoryId);
        }

        /// <summary>
        /// Bulk checks call the adapter's CheckRule overload that takes a sequence of envelope ids.
        /// The sequence is forwarded without being enumerated here.
        /// </summary>
        public OperationResult<BulkDlpRuleCheckResult> BulkCheckRule(IEnumerable<EnvelopeIdDescription> envelopeIds, DlpRules rule, string repositoryId = null)
        {
            return DlpRuleChecker.CheckRule(envelopeIds, rule, repositoryId);
        }

        /// <summary>
        /// With params, a caller may pass no rules at all, and then an empty array is forwarded.
        /// </summary>
        public OperationResult<DlpRuleCheckResult> CheckRulesOffline(EnvelopeIdDescription envelopeId, params DlpRules[] rules)
        {
            return this.DlpRuleChecker.CheckRulesOffline(envelopeId, rules);
        }

        public bool IsMipEnabled(string repositoryId)
        {
            return this.DlpRuleChecker.IsMipEnabled(repositoryId);
        }

        public OperationResult<List<DocumentContainer>> GetDocumenContainers(string documentId)
        {
            return this.NdFileExplorerAdapter.GetDocumenContainers(documentId);
        }

        /// <summary>
        /// Connection state comes from the echoing adapter, while IsIntegrationDisabled uses the
        /// platform connection state provider.
        /// </summary>
        public ConnectionToZentaNorState GetConnectionToZentaNorState()
        {
            return this.EchoingServiceAdapter.GetConnectionToZentaNorState();
        }

        /// <summary>
        /// Cabinet user groups, default group rights and group members all come from the echoing
        /// adapter.
        /// </summary>
        public OperationResult<List<UserGroup>> GetCabinetUserGroups(string cabinetId)
        {
            return this.EchoingServiceAdapter.GetCabinetUserGroups(cabinetId);
        }

        public OperationResult<List<UserGroupRights>> GetCabinetDefaultUserGroups(string cabinetId)
        {
            return this.EchoingServiceAdapter.GetCabinetDefaultUserGroups(cabinetId);
        }

        public OperationResult<List<NdUserInfo>> GetUserGroupMembers(string userGroupId)
        {
            return this.EchoingServiceAdapter.GetUserGroupMembers(userGroupId);
        }

        /// <summary>
        /// Both the cabinet info and the profile attribute list are forwarded with the item id and
        /// type.
        /// </summary>
        public OperationResult<ItemPermissionsInfo> GetDefaultACL(
            string id, StorageItemType itemType, CabinetInfo cabinetInfo, IList<ProfileValue> profileAttributes)
        {
            return this.EchoingServiceAdapter.GetDefaultACL(id, itemType, cabinetInfo, profileAttributes);
        }

        /// <summary>
        /// Registers a history action for a document. documentVersion is nullable, and the link
        /// variant below takes no version.
        /// </summary>
        public void RegisterDocumentEmailCopyAction(string documentId, int? documentVersion, string historyAction)
        {
            this.NdFileExplorerAdapter.RegisterDocumentEmailCopyAction(documentId, documentVersion, historyAction);
        }

        public void RegisterDocumentEmailLinkAction(string documentId, string historyAction)
        {
            this.NdFileExplorerAdapter.RegisterDocumentEmailLinkAction(documentId, historyAction);
        }

        /// <summary>
        /// count is forwarded unchanged, so zero or negative values reach the adapter.
        /// </summary>
        public List<DocumentVersionShortInfo> GetTopProcessedVersionsInfo(int count)
        {
            return this.NdFileExplorerAdapter.GetTopProcessedVersionsInfo(count);
        }

        /// <summary>
        /// count is required, and skipToken, sortingInfo and operationId default to null.
        /// </summary>
        public OperationResult<Tuple<string, List<StorageItemInfo>>> GetCollaborationSpaces(string cabinetId, int count, string skipToken = null, SortingInfo sortingInfo = null, string operationId = null)
        {
            return this.NdFileExplorerAdapter.GetCollaborationSpaces(cabinetId, count, skipToken, sortingInfo, operationId);
        }

        /// <summary>
        /// Reads the open state with the item type. The update below takes only the cabinet id and
        /// a bool.
        /// </summary>
        public bool GetCabinetOpenState(string cabinetId, StorageItemType itemType)
        {
            return CabinetTreeStateAdapter.GetOpenState(cabinetId, itemType);
        }

        public void UpdateCabinetOpenState(string cabinetId, bool state)
        {
            CabinetTreeStateAdapter.UpdateCabinetState(cabinetId, state);
        }

        /// <summary>
        /// Reads a property rather than calling a method, so the value comes from the settings
        /// object at the time of the call.
        /// </summary>
        public bool GetSecurityTemplatesVisibilitySetting()
        {
            return this.SaveAsDialogVisualSettingsProxy.SecurityTemplatesVisibilitySetting;
        }

        /// <summary>
        /// All three optional arguments are forwarded. A null window handle is passed as null.
        /// </summary>
        public bool ShowLogin(IntPtr? parentWindowHandle = null, bool showConfirmation = false, bool bypassOfflineMode = false)
        {
            return this.LoginProvider.ShowLogin(parentWindowHandle, showConfirmation, bypassOfflineMode);
        }
            
        /// <summary>
        /// Eight arguments are forwarded in order. The two copy-related flags default to false, and
        /// the email metadata and sent date default to null.
        /// </summary>
        public OperationResult<DocumentInfo> UploadFile(
            string filePath, string documentName,
            StorageItemInfo filingContainer,
            List<ProfileAttribute> attributes,
            EmailMetadata emailMetadata = null,
            DateTime? emailSentDate = null, 
            bool waitForFileCopyingToEchoFolder = false, 
            bool deleteFileAfterCopyingToEchoFolder = false)
        {
            return EchoingServiceAdapter.UploadFile(filePath, documentName, filingContainer, attributes, emailMetadata, emailSentDate, waitForFileCopyingToEchoFolder, deleteFileAfterCopyingToEchoFolder);
        }

        /// <summary>
        /// Passes the source document id and the list of ids to link.
        /// </summary>
        public OperationResult LinkDocuments(string documentId, List<string> documentsForLinking)
        {
            return EchoingServiceAdapter.LinkDocuments(documentId, documentsForLinking);
        }

        public OperationResult<ContainerPermission> GetUserPermission(string containerId, string operationId = null)
        {
            return this.NdFileExplorerAdapter.GetUserPermission(containerId, operationId);
        }

        /// <summary>
        /// Builds the label string through the echoing adapter from document id, version number and
        /// user id.
        /// </summary>
        public string GetVersionLabel(string documentId, int versionNumber, string userId)
        {
            return EchoingServiceAdapter.GetVersionLabel(documentId, versionNumber, userId);
        }

        public OperationResult<string> GetDocumentServiceRegion(string documentId)
        {
            return NdFileExplorerAdapter.GetDocumentServiceRegion(documentId);
        }

        /// <summary>
        /// The operation id defaults to null.
        /// </summary>
        public OperationResult<List<FlexStoreLocationInfo>> GetFlexStoreLocations(string repositoryId, string operationId = null)
        {
            return NdFileExplorerAdapter.GetFlexStoreLocations(repositoryId, operationId);
        }

        public EmailSelectedSaveTypes? GetOutlookQuickSelectionRule()
        {
            return NdFileExplorerAdapter.GetOutlookQuickSelectionRule();
        }

        /// <summary>
        /// Upload limit and navigation pane region state are read from the echoing adapter.
        /// </summary>
        public int GetOutlookEmailUploadLimit()
        {
            return EchoingServiceAdapter.GetOutlookEmailUploadLimit();
        }

        public RegionStates GetOutlookNavigationPaneRegionState()
        {
            return EchoingServiceAdapter.GetOutlookNavigationPaneRegionState();
        }

        /// <summary>
        /// The @ prefix lets the keyword lock serve as a parameter name. Every optional argument
        /// defaults to null and is forwarded unchanged.
        /// </summary>
        public OperationResult<SecuredLinkModel> GetSecuredLink(string documentId, string password = null, DateTime? expirationDate = null, bool? download = null, int? version = null, bool? @lock = null, bool? notifyMe = null)
        {
            return NdFileExplorerAdapter.GetSecuredLink(documentId, password, expirationDate, download, version, @lock, notifyMe);
        }

        public NdUserInfo GetUserInfo(string accessToken)
        {
            return AuthenticationAdapter.GetUserInfo(accessToken);
        }

        public bool Authenticate(PkceAuthorizationData authorizationData)
        {
            return AuthenticationAdapter.Authenticate(authorizationData);
        }

        /// <summary>
        /// bypassOfflineMode is forwarded to the platform connection state provider, not to the
        /// offline mode manager.
        /// </summary>
        public bool IsIntegrationDisabled(bool bypassOfflineMode)
        {
            return PlatformConnectionStateProvider.IsIntegrationDisabled(bypassOfflineMode);
        }

        /// <summary>
        /// Offline mode is read and switched through the offline mode manager.
        /// </summary>
        public bool IsOfflineMode()
        {
            return OfflineModeManager.IsOfflineMode();
        }

        public void SwitchOfflineMode(bool isOffline)
        {
            OfflineModeManager.SwitchOfflineMode(isOffline);
        }

        /// <summary>
        /// Wraps the adapter call in an async method. The optional subject, recipients, text and
        /// expiration date default to null, and allowDownloadForSecuredLinks defaults to false.
        /// </summary>
        public async Task CreateEmailWithDocumentsLinksExtendedAsync(List<DocumentLinkInfo> documentLinksInfo, string hostName, string userName, string subject = null, List<string> recipients = null, string text = null, bool allowDownloadForSecuredLinks = false, DateTime? expirationDate = null)
        {
            // ConfigureAwait(false) lets the continuation run without returning to a captured
            // context. An exception from the adapter task is rethrown into the task this method
            // returns.
            await EchoingServiceAdapter.CreateEmailWithDocumentsLinksExtended(documentLinksInfo, hostName, userName, subject, recipients, text, allowDownloadForSecuredLinks, expirationDate).ConfigureAwait(false);
        }

        public string GetCurrentUserName()
        {
            return EchoingServiceAdapter.GetCurrentUserName();
        }

        /// <summary>
        /// Passes the temporary file path together with its echo info.
        /// </summary>
        public void CreateEmailWithDownloadedDocument(string tempFilePath, DocumentEchoInfo echoInfo)
        {
            EchoingServiceAdapter.CreateEmailWithDownloadedDocument(tempFilePath, echoInfo);
        }

        /// <summary>
        /// Check and update pair for the location-column flag, keyed by folder id and view name.
        /// </summary>
        public bool CheckNdLocationColumnAddedToFolder(string folderId, string viewName)
        {
            return this.EchoingServiceAdapter.CheckNdLocationColumnAddedToFolder(folderId, viewName);
        }

        public void UpdateNdLocationColumnInfo(string folderId, string viewName, bool hasBeenAdded)
        {
            this.EchoingServiceAdapter.UpdateNdLocationColumnInfo(folderId, viewName, hasBeenAdded);
        }

        /// <summary>
        /// Exchanges the PKCE data and client credentials for the adapter's token response, which
        /// is returned unchanged.
        /// </summary>
        public NdRefreshTokenResponse ObtainAccessToken(PkceAuthorizationData authorizationData, string clientId, string clientSecret)
        {
            return this.AuthenticationAdapter.ObtainAccessToken(authorizationData, clientId, clientSecret);
        }

        /// <summary>
        /// The remaining getters each return one setting from the echoing adapter.
        /// </summary>
        public bool GetDeliverSecuredLinkEnabled()
        {
            return EchoingServiceAdapter.GetDeliverSecuredLinkEnabled();
        }

        public bool GetDeDupeEML()
        {
            return this.EchoingServiceAdapter.GetDeDupeEML();
        }

        public bool GetSaveEmailBodiesWithRdo()
        {
            return this.EchoingServiceAdapter.GetSaveEmailBodiesWithRdo();
        }

        public OperationResult<StorageItemInfo> GetContainerInfo(string id, string operationId = null)
        {
            return this.EchoingServiceAdapter.GetContainerInfo(id, operationId);
        }

        public bool GetConvertToMht()
        {
            return this.EchoingServiceAdapter.GetConvertToMht();
        }

        public string GetCompareDialogExtendedExtensions()
        {
            return this.EchoingServiceAdapter.GetCompareDialogExtendedExtensions();
        }

        public bool GetFileSMIMEDecrypted()
        {
            return this.EchoingServiceAdapter.GetFileSMIMEDecrypted();
        }

        /// <summary>
        /// Returns the adapter's list of email ids as is.
        /// </summary>
        public List<string> GetIdsOfEmailsToSave()
        {
            return NdFileExplorerAdapter.GetIdsOfEmailsToSave();
        }

        /// <summary>
        /// Returns the adapter's wrapped group list unchanged.
        /// </summary>
        public OperationResult<List<string>> GetUserGroups()
        {
            return EchoingServiceAdapter.GetUserGroups();
        }
    }
    #pragma warning restore CS0618 // Type or member is obsolete
}
