/*
 * Declares the WCF service contract through which client processes reach one service for storage
 * browsing and search, document and version operations, local echo and attachment tracking,
 * authentication, user settings, email composition and event logging. None of the operations sets
 * IsOneWay, so each is a request-reply call, and every parameter and result must round-trip
 * through the DataContractSerializer, so the types used here need a serializable form on both
 * ends. Results come back either raw or wrapped in OperationResult. Failures travel as SOAP faults
 * carrying EchoingServiceFault and, where it is also declared, EchoingServiceRestResponseFault.
 * Several listing operations share a skip-token paging shape and an operationId string of the kind
 * CancelOperation accepts, and overloaded methods carry explicit operation names because WCF needs
 * each name in a contract to be unique.
 */
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Rest.Contracts.Enums.V1;
using System;
using System.Collections.Generic;
using System.ServiceModel;
using ZentaNor.Client.COM.States;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Infrastructure.ObtainDocument;
using Task = System.Threading.Tasks.Task;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using DocumentVersionShortInfo = ZentaNor.Client.Common.Contracts.Models.DocumentVersionShortInfo;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Models.ObtainDocument;
using ZentaNor.Client.Common.Contracts.Models.Search;
using ZentaNor.Client.Common.Contracts.Models.Splunk;
using ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model;
using ZentaNor.Rest.Contracts.Models.V2;
using NdUserInfo = ZentaNor.Rest.Client.DTO.NdUserInfo;
using NdRefreshTokenResponse = ZentaNor.Rest.Client.DTO.NdRefreshTokenResponse;
using NdSecurityTemplate = ZentaNor.Rest.Client.DTO.NdSecurityTemplate;
using SearchRequest = ZentaNor.Client.Common.Contracts.Models.SearchRequest;
using DlpRuleCheckResult = ZentaNor.Client.Common.Contracts.Models.DlpRuleCheckResult;

namespace ZentaNor.Client.Service
{
	// The ServiceKnownType list tells the serializer which concrete classes it may meet where a
	// parameter or result is declared as a base or general type. If an operation such as Save or
	// SaveContent returns a subclass of its declared BaseAfterSaveCommand, that subclass must
	// appear here, or the call fails with a serialization error at runtime; nothing catches the
	// omission at compile time. The types are written with full namespaces, which keeps them
	// unambiguous despite the using aliases above.
	[ServiceContract]
    [ServiceKnownType(typeof(ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model.CloseDocumentCommand)),
     ServiceKnownType(typeof(ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model.DeleteDocumentCommand)),
     ServiceKnownType(typeof(ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model.DeleteVersionCommand)),
     ServiceKnownType(typeof(ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model.SaveAsDocumentCommand)),
     ServiceKnownType(typeof(ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model.SaveDocumentCommand)),
     ServiceKnownType(typeof(ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model.UpdateStampCommand)),
     ServiceKnownType(typeof(ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model.ShowMessageOnSaveFailCommand)),
     ServiceKnownType(typeof(ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model.RunMacroCommand)),
     ServiceKnownType(typeof(ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model.UploadDocumentCommand)),
	 ServiceKnownType(typeof(ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model.ShowUnofficialCreatedCommand)),
     ServiceKnownType(typeof(ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model.SavingEventCommand)),
     ServiceKnownType(typeof(ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model.SavedEventCommand)),
     ServiceKnownType(typeof(ZentaNor.Client.Common.Contracts.Models.SaveModel)),
     ServiceKnownType(typeof(ZentaNor.Client.Common.Contracts.Models.SaveModelBase)),
     ServiceKnownType(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingUserInfo)),
     ServiceKnownType(typeof(ZentaNor.Client.Common.Contracts.Models.UserInfo)),
     ServiceKnownType(typeof(ZentaNor.Client.Common.Contracts.Infrastructure.ObtainDocument.ObtainDocumentWorkerRequest)),
     ServiceKnownType(typeof(ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model.UpdateTitleCommand)),
	 ServiceKnownType(typeof(ZentaNor.Client.Common.Contracts.Models.SecuredDocumentLinkInfo))
	]
	public interface IEchoingService
	{
		// Returns nothing, so the caller learns of a failure only through a declared fault:
		// FaultException<EchoingServiceFault> or FaultException<EchoingServiceRestResponseFault>.
		// Any other exception reaches a WCF client as an untyped fault.
		[OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        void CopyDocumentIdToClipboard(string id);

		// Takes only the id, while CopyContainerLinkToClipboard also takes the StorageItemType, so
		// the two operations cannot be swapped without changing the arguments.
		[OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        void CopyContainerIdToClipboard(string id);

        // Takes the same two arguments as GetContainerLink, which returns its string to the caller
        // instead of returning nothing.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        void CopyContainerLinkToClipboard(string containerId, StorageItemType containerType);

        // Returns a bare string with no OperationResult wrapper, so the only way to see a failure
        // is through the declared faults.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        string GetContainerLink(string containerId, StorageItemType containerType);

        // Takes every id in one string rather than as a collection, so the separator format is
        // agreed between caller and implementation; this contract does not fix it.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        void CopyMultipleDocumentsIdsToClipboard(string ids);

        // The null default for version is applied at the C# call site. A caller that omits version
        // therefore sends an explicit null in the message, which the service can tell apart from
        // any version number.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        void CopyDocumentLinkToClipboard(string envelopeId, int? version = null);

        // The IEnumerable<string> parameter is serialized as a collection, so the caller's
        // sequence is enumerated when the request message is built. Deferred work in that sequence
        // runs in the caller's process, not in the service.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        void CopyGroupLinkToClopboard(IEnumerable<string> documentIds);

        // Only the members of StorageItemInfo that the serializer writes reach the service, so the
        // caller must fill in whatever the path lookup reads before making the call.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<List<NdPathItem>> GetItemPath(StorageItemInfo storageItem);

        // The returned path is a plain string, and creating the file and reporting failure happen
        // within one call, with faults as the only error channel.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        string CreateUniqueBackupFileForUser(string userId, string fileName);

        // Differs from CreateUniqueBackupFileForUser only in taking no userId; the service itself
        // decides which user the file belongs to.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        string CreateUniqueBackupFileForCurrentUser(string fileName);

        // Takes nothing and returns nothing, so the contract gives a caller no way to learn
        // whether a timer was already running. How repeated calls are handled is left to the
        // implementation.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        void StartClearBackupFolderTimer();

        // Forms a get and set pair with SetDontShowStampConflictDialog for one boolean setting.
        // The contract carries only the bool, so any per-user scoping happens inside the service.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        bool GetDontShowStampConflictDialog();

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        void SetDontShowStampConflictDialog(bool value);

        // The result is a nullable enum, so null travels as a value distinct from every
        // OnConflictBehavior member, and callers must handle it before switching on the value.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OnConflictBehavior? GetOnConflictDefaultBehavior();

        // Accepts null as well as any OnConflictBehavior member, which matches what
        // GetOnConflictDefaultBehavior can return.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        void SetConflictDefaultBehavior(OnConflictBehavior? defaultBehavior);

        // Returns a list of groups, each pairing a string with its own list of items. The call
        // takes no skip token, so all groups come back in one reply, bounded by the binding's
        // message size limit.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<List<Tuple<string, List<StorageItemInfo>>>> GetHomeContent(string documentTypeFilter);

        // Shares its parameters with the other GetRecently… listings. It returns a Tuple that
        // pairs a string with a page of items, the same shape that Search, GetQueryContent,
        // GetWorkspaceContent and GetCollaborationSpaces return. The parameter is spelled
        // skiptoken here and skipToken elsewhere; each spelling names a part of its own message,
        // so renaming it changes the wire format and both ends must be rebuilt together.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<Tuple<string, List<StorageItemInfo>>> GetRecentlyAccessedDocuments(string documentTypeFilter, bool loadEmailAttributes, SortingInfo sortingInfo, string skiptoken,
       		string operationId = null);

       	// Same parameter list and result shape as GetRecentlyAccessedDocuments, including the
       	// optional operationId, which a caller can later hand to CancelOperation.
       	[OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<Tuple<string, List<StorageItemInfo>>> GetRecentlyOpenedDocuments(string documentTypeFilter, bool loadEmailAttributes, SortingInfo sortingInfo, string skiptoken,
       		string operationId= null);

        // Same signature as the other GetRecently… operations. When operationId is left at its
        // null default, no identifier is sent.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<Tuple<string, List<StorageItemInfo>>> GetRecentlyEditedDocuments(string documentTypeFilter, bool loadEmailAttributes, SortingInfo sortingInfo, string skiptoken,
       		string operationId = null);

        // Mirrors the other three GetRecently… listings. A change to one signature leaves the
        // others as they are, so keep them in step when that matters to callers.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<Tuple<string, List<StorageItemInfo>>> GetRecentlyAddedDocuments(string documentTypeFilter, bool loadEmailAttributes, SortingInfo sortingInfo, string skiptoken,
       		string operationId = null);

        // Keyed by cabinetId alone and unpaged, so the whole list comes back in one message,
        // unlike the skip-token listings.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<List<StorageItemInfo>> GetRecentWorkspaces(string cabinetId);

        // Same shape as GetRecentWorkspaces: a cabinet id in, a full unpaged list of
        // StorageItemInfo out.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<List<StorageItemInfo>> GetFavoriteWorkspaces(string cabinetId);

        // The parent is passed as a whole StorageItemInfo rather than an id, so only the members
        // the serializer writes are available to the service.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<List<StorageItemInfo>> GetDirectories(StorageItemInfo parentDirectory);

        // SearchRequest resolves through the using alias to the client-side models type, not a
        // REST contracts type of the same name. Unlike the GetRecently… listings, operationId has
        // no default here, so every caller must pass one, even null.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<Tuple<string, List<StorageItemInfo>>> Search(SearchRequest searchRequest, bool foldersOnly, string documentTypeFilter, bool loadEmailAttributes, SortingInfo sortingInfo, string skipToken, string operationId);

        // isObtainingFormIndependentProcess defaults to false at the call site. The two enums fix
        // the mode and where the request started, and they must hold members known to both ends.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<ObtainDocumentResult> ObtainDocument(StorageItemVersionInfo info, ObtainDocumentMode mode, ObtainProcessInitializedPlace obtainProcessInitializedPlace, bool isObtainingFormIndependentProcess = false);

        // Returns the same ObtainDocumentResult wrapper as ObtainDocument but takes a single
        // StorageItemAttacmentInfo, with no mode or origin arguments.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<ObtainDocumentResult> ObtainDocumentAttachment(StorageItemAttacmentInfo info);

        // A caller passing only id sends versionNumber null, optionalAttributes null,
        // isVersionSpecific true and checkDocumentOrVersionIsDeleted false. These defaults come
        // from this declaration, so changing them changes every caller that relies on them once it
        // is recompiled.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<DocumentInfo> GetDocumentInfo(string id, int? versionNumber = null, List<OptionalAttributes> optionalAttributes = null, bool isVersionSpecific = true, bool checkDocumentOrVersionIsDeleted = false);

        // Takes only the document id and returns the whole LocationsTree in one reply.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<LocationsTree> GetDocumentLocationsTree(string id);

        // The result type is written as Rest.Contracts.Models.V1.NdVersionInformation, which fixes
        // the V1 model even though V2 namespaces are imported too. clearCache defaults to false.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<Rest.Contracts.Models.V1.NdVersionInformation> GetVersionInfo(string documentId, int versionNumber, bool clearCache = false);

        // allowClosedAttributes is a nullable bool, so null, true and false are three distinct
        // values on the wire. modified and operationId also default to null.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<DocumentEchoInfo> CreateMessage(bool isCabinetDestination, string directoryId, DocumentInfo documentInfo,
                                                                    EmailMetadata messageInfo, DateTime? modified = null, bool? allowClosedAttributes = null, string operationId = null);

        // Shares the destination arguments and the nullable allowClosedAttributes with
        // CreateMessage but takes no EmailMetadata or modified time.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<DocumentEchoInfo> CreateDocumentForOutlookAttachment(bool isCabinetDestination, string directoryId, DocumentInfo documentInfo,
                                                                    bool? allowClosedAttributes = null, string operationId = null);

        // Takes the destination by cabinet, directory type, directory id and parent workspace id,
        // together with the profile attributes and permissions to compare against. Only
        // operationId has a default.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<DuplicationSearchResult> SearchDuplicates(string cabinetId, StorageItemType directoryType, string directoryId, string parentWorkspaceId, EmailDuplicateSearchData emailDuplicateSearchData,
                                                                List<ProfileAttribute> profileAttributes, List<NdDocumentPermission> permissions, string operationId = null);

        // Returns a non-generic OperationResult, so the caller gets an outcome object but no
        // payload.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult DeleteEmailShell(string id);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult DeleteDocument(string id);

        // previousOfficialVersion is an optional nullable int; omitting it sends null, which is
        // distinct from version zero. localFileName ties the server-side deletion to a local file
        // path on the service's machine.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult DeleteDocumentVersion(string id, int documentVersion, string localFileName, int? previousOfficialVersion = null);

        // Takes one SaveDocumentParameters object and returns nothing, while Save and SaveContent
        // return an after-save command, so the three operations are not interchangeable.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        void SaveDocument(SaveDocumentParameters parameters);

        // loadDefaultings defaults to false, so a caller gets the plain attributes unless it asks
        // for the defaulted ones explicitly.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<NdDirectoryMetadata> GetProfileAttributes(StorageItemInfo model, bool loadDefaultings = false);

        // Same shape as GetProfileAttributes, including the loadDefaultings default of false.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<NdDirectoryMetadata> GetEmailProfileAttributes(StorageItemInfo model, bool loadDefaultings = false);

        // Returns CabinetInfo, while GetCabinetMetadata and GetShortCabinetMetadata take the same
        // kind of id and return other models.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<CabinetInfo> GetCabinetInfo(string id);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<CabinetMetadata> GetCabinetMetadata(string id);

        // lookupCount defaults to 0 and orderBy to null, and includeClosedItems defaults to false.
        // Which lookups a count of 0 yields is up to the implementation.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<List<LookupItem>> GetLookups(string repositoryId, int attributeId, string parentAttributeValue, string filter, int lookupCount = 0, NdLookupOrderByType? orderBy = null, bool includeClosedItems = false, string operationId = null);

        // Same arguments as GetLookups except that a required page number replaces lookupCount, so
        // paging is by page index rather than by skip token.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<List<LookupItem>> GetLookupsByPage(string repositoryId, int attributeId, string parentAttributeValue, string filter, int page, NdLookupOrderByType? orderBy = null, bool includeClosedItems = false, string operationId = null);

        // Fetches a single LookupItem by its value, scoped by repository, attribute and parent
        // attribute value.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<LookupItem> GetLookupItem(string repositoryId, int attributeId, string parentAttributeValue, string value);

        // The sort choice is sent as a bool; IsDefaultSortByKey reads it back wrapped in
        // OperationResult<bool>.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult SetMyDefaultSortScope(bool useSortByKey);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<bool> IsDefaultSortByKey();

        // childAttributeValue defaults to null, so a caller can name a workspace by its parent
        // attribute value alone. The added item comes back as a StorageItemInfo.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<StorageItemInfo> AddWorkspaceToFavorites(string cabinetId, string parentAttributeValue, string childAttributeValue = null);
        
        // Takes the workspace by id, whereas AddWorkspaceToRecentByProfile takes it by attribute
        // values and returns the resulting item.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult AddWorkspaceToRecent(string cabinetId, string workspaceId, string operationId = null);
        
		// The explicit Name equals the method name, so the operation keeps its default wire name;
		// it is not needed to avoid an overload clash.
		[OperationContract(Name = nameof(AddWorkspaceToRecentByProfile))]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<StorageItemInfo> AddWorkspaceToRecentByProfile(string cabinetId, string parentAttributeValue, string childAttributeValue = null, string operationId = null);

		[OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        string GetHostName();

        // Looks up by full file name and returns DocumentEchoInfo directly.
        // GetDocumentEchoInfoByIdAndVersion looks up the same type by document id and version
        // instead.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        DocumentEchoInfo GetDocumentEchoInfo(string fullFileName);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        DocumentEchoInfo GetDocumentEchoInfoByIdAndVersion(string documentId, int versionNumber);

        // Declares only EchoingServiceFault, so callers can catch only that type as a typed fault
        // here.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        DocumentEchoInfo ReadByLocalFileName(string filePath);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        bool IsAuthenticationEnabled();

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        void DisableAuthentication();

        // The client id and secret travel as plain string parameters in the request message.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        AuthenticationConfiguration GetAuthenticationConfiguration(string clientId, string clientSecret);

        // The first of four ProcessSaveAccessToken overloads. It keeps the default wire name, and
        // each of the others has its own Name, since WCF rejects two operations with one name.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        bool ProcessSaveAccessToken(Uri redirectUri);

        // Wire name ProcessSaveAccessTokenFor3dParty. Unlike the Uri-only overload, it returns
        // nothing.
        [OperationContract(Name = "ProcessSaveAccessTokenFor3dParty")]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        void ProcessSaveAccessToken(Uri redirectUri, string clientId, string clientSecret);

        // Wire name ProcessSavePkceAccessToken. It returns a bool, like the Uri-only overload.
        [OperationContract(Name = "ProcessSavePkceAccessToken")]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        bool ProcessSaveAccessToken(PkceAuthorizationData authorizationData);

        // Wire name ProcessSaveTokenFor3dParty. NdRefreshTokenResponse resolves through the using
        // alias to the REST client DTO type, the same type ObtainAccessToken returns.
        [OperationContract(Name = "ProcessSaveTokenFor3dParty")]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        void ProcessSaveAccessToken(NdRefreshTokenResponse ndTokens, string clientId, string clientSecret);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        string GetAuthenticatedUserName();

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        StampLocation GetStampLocation();

        // Pairs a full file name with a StampLocation; GetStampLocation takes no arguments and
        // returns one.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        void SaveConflictedStampLocation(string fullFileName, StampLocation conflictedStampLocation);

        // The result is declared as BaseAfterSaveCommand, so any subclass the service returns must
        // be in the ServiceKnownType list. SaveModel itself is listed there too.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<BaseAfterSaveCommand> Save(SaveModel saveModel);

        // freezeAcl is a nullable bool, so a caller can send null instead of a definite choice.
        // The permissions travel as a collection and reach the service as a deserialized copy.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult UpdateDocumentPermissions(string envelopeId, ICollection<NdDocumentPermission> permissions, bool? freezeAcl);

        // Unlike UpdateDocumentPermissions, this takes the cabinet and container ids and has no
        // freeze flag.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult UpdateContainerPermissions(string cabinetId, string containerId, ICollection<NdDocumentPermission> permissions);

        // Same parameter and result types as Save, so the same known-type rules apply to its
        // after-save command.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<BaseAfterSaveCommand> SaveContent(SaveModel model);     
        
        // Returns a pair of a string and a bool with no OperationResult wrapper. The identifiers
        // are enumerated by the caller when the message is built.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        Tuple<string, bool> SearchDocumentsByIdentifiersUrl(IEnumerable<string> identifiers);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<NdDirectoryMetadata> GetMetadata(string cabinet, List<NdDocumentAttribute> attributes);

        // Shares the skip-token result shape with Search and GetWorkspaceContent, and requires
        // operationId with no default.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<Tuple<string, List<StorageItemInfo>>> GetQueryContent(
            StorageItemInfo storageItem, string documentTypeFilter, bool loadEmailAttributes, bool foldersOnly,
            SortingInfo sortingInfo, string skipToken, string operationId);
        
        // operationId is optional here and defaults to null.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<NdVersionList> GetVersionsList(string id, string operationId = null);

        // Takes the document id and version number and returns NdDocumentStat, as
        // UpdateVersionInfo does.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<NdDocumentStat> SetOfficialVersion(string id, int version);

        // versionName defaults to null, while description must always be passed.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<NdDocumentStat> UpdateVersionInfo(string documentId, int versionNumber, string description, string versionName = null);

        // Takes the latest version number along with the id, and optionalAttributes defaults to
        // null. Demote has exactly the same signature.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<DocumentInfo> Promote(string id, int latestVersionNumber, List<OptionalAttributes> optionalAttributes = null);

        // Mirrors Promote: same arguments, same default and the same DocumentInfo result.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<DocumentInfo> Demote(string id, int latestVersionNumber, List<OptionalAttributes> optionalAttributes = null);

        // Checks by full local file name and returns a bare bool, so a failure shows up as a fault
        // rather than as false.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        bool IsFileExistsInDatabase(string fullFileName);

        // Returns nothing, and operationId defaults to null.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        void UpdateRecentLocation(RecentLocationStorageInfo item, string operationId = null);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<List<RecentLocationStorageInfo>> GetRecentLocations();

        // Scoped by one email address, whereas GetRecentLocations takes no arguments.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<List<RecentLocationStorageInfo>> GetSuggestiveRecentLocationsForEmailAddress(string emailAddress);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<NdProfileTemplate> GetLocationRetainedAttributes(string emailAddress, string locationId);

        // The workspace attributes travel as a list, and the match is scoped to one email address
        // and cabinet.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<RecentLocationStorageInfo> GetLastSuggestedWorkspace(string emailAddress, List<ProfileAttributeValue> workspaceAttributes, string cabinetId);

        // saveLocationWithProfile is a plain bool with no default, so every caller must choose.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        void UpdateSuggestiveRecentLocation(RecentLocationStorageInfo recentLocationInfo, bool saveLocationWithProfile, string emailAddress);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        void DeleteSuggestedRecentLocation(string id);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        void SaveRecentProfileTemplate(NdProfileTemplate profileTemplate, string cabinetId);

        // Pairs with SaveRecentProfileTemplate, which stores an NdProfileTemplate under the same
        // cabinetId that this call reads.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        NdProfileTemplate GetRecentProfileTemplate(string cabinetId);

        // The time is passed as a raw long rather than a DateTime, so both ends must agree on its
        // unit and time zone. DateTime.Ticks, for example, counts 100-nanosecond intervals,
        // 10,000,000 per second. Only EchoingServiceFault is declared.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        void UpdateWriteTimeTicks(string localFileName, long writeTicks);

        // Same long time format as UpdateWriteTimeTicks, keyed by the same kind of local file
        // name.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        void UpdateAccessedTimeTicks(string localFileName, long accessedTicks);

        // Stores DialogVisualParameters under a view type name; LoadDialogViewProperties reads
        // them back by that same string.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        void SaveDialogViewProperties(string viewTypeName, DialogVisualParameters dialogVisualParameters);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        DialogVisualParameters LoadDialogViewProperties(string viewTypeName);

        // Returns a bare folder path string, as GetAttachmentsFolder does; both declare only
        // EchoingServiceFault.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        string GetBackupFolder();

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        string GetAttachmentsFolder();

        // Only fileName and doUpload are required; raiseEvent defaults to true and every other
        // flag to false or null. Because the defaults sit in this declaration, a caller that omits
        // them sends those values explicitly, and they must stay in step with what the
        // implementation expects.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        void ProcessDocumentClosure(string fileName, bool doUpload, bool raiseEvent = true, bool resetIndependentProcessLocker = false, 
            bool forceDeleteFileAfterClosing = false, bool deleteIfUploadFailed = false, int? previousOfficialVersion = null, bool setOfficialOnUpload = false, bool tryToWaitForFileUnlockingOnUpload = false);

        // operationId is optional; the attachments come back as a list inside OperationResult.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<List<DocumentAttachment>> GetAttachments(string id, string operationId = null);

        // Takes one ObtainDocumentWorkerRequest, a type also listed as a known type. OpenDocuments
        // takes a list of the same requests.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        void OpenDocument(ObtainDocumentWorkerRequest request);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        void OpenDocuments(List<ObtainDocumentWorkerRequest> requests);

        // Same request type as OpenDocuments, carried in a list of attachment requests.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        void OpenReadOnlyAttachments(List<ObtainDocumentWorkerRequest> attachmentRequests);

        // Reads the AdvancedSearchParameters stored per cabinet; SaveAdvancedSearchProperties
        // writes them under the same cabinetId.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<AdvancedSearchParameters> LoadAdvancedSearchProperties(string cabinetId);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        void SaveAdvancedSearchProperties(string cabinetId, AdvancedSearchParameters advancedSearchParameters);

        // The location is a plain string; GetDefaultNavigationLocation returns it wrapped in
        // OperationResult<string>.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        void SetDefaultNavigationLocation(string navigationLocation);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<string> GetDefaultNavigationLocation();

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<NdCabinetSettings> GetCabinetSettings(string cabinetId);
         
        // All inputs travel in one CreateUniqueAttachmentRequest, and the created name or path
        // comes back as a bare string.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        string CreateUniqueAttachmentByNameAndSource(CreateUniqueAttachmentRequest request);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<string> GetCurrentUserId();

        // operationId is optional and defaults to null.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<MembershipModel> GetMembership(string operationId = null);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<List<NdDocumentPermission>> GetItemPermissions(StorageItemInfo itemInfo);

        // Takes the operationId string that many listing and lookup operations accept. The
        // contract says nothing about what happens to an id that is unknown or already finished.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        void CancelOperation(string operationId);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        NavigationSettings GetNavigationSettings();

        // Sets the default view; GetWorkspaceContent also takes a WorkspacesViewTypes value per
        // call.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        void UpdateWorkspacesDefaultView(WorkspacesViewTypes workspaceViewType);

        // Adds an explicit viewType to the skip-token listing shape; operationId is required.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<Tuple<string, List<StorageItemInfo>>> GetWorkspaceContent(StorageItemInfo storageItem, string documentTypeFilter, bool loadEmailAttributes, bool foldersOnly, WorkspacesViewTypes viewType,
            SortingInfo sortingInfo, string skipToken, string operationId);

        // Takes the new folder's name, its location and the cabinet id, and returns the created
        // item.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<StorageItemInfo> CreateFolder(string folderName, StorageItemInfo locationInfo, string cabinetId);
 
        // Returns the client-side UserInfo model, which is listed as a known type together with
        // EchoingUserInfo.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        UserInfo GetAuthenticatedUserInfo();

        // Returns NdUserInfo, which resolves through the using alias to the REST client DTO. The
        // wire name GetUserInfoByToken goes to the token-based overload below.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        NdUserInfo GetUserInfo(Uri redirectUri, string clientId, string clientSecret);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        string TryBuildWorkspaceNavigationPath(NdDirectoryMetadata metaData);

        // Replaces a document's profile attributes and returns a payload-free OperationResult.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult SetDocumentProfile(string id, List<ProfileAttribute> attributes);

        // The request is wrapped in one CopyDocumentRequestData, and the copy comes back as a
        // StorageItemInfo.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<StorageItemInfo> CreateDocumentCopy(CopyDocumentRequestData copyDocumentRequestData);

        // Takes the file names of both the original and the copy, and returns nothing.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        void TryRunProcessDocumentClosureForCopiedDocument(string originalFileName, string copyFileName);

        // treatAsOutgoing is required and has no default; GetEmailLocationsMetadata reads back the
        // same emailId's data.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        void SaveEmailLocationsMetadata(string emailId, List<LocationModel> locationsMetadata, bool treatAsOutgoing);
        
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        ObtainEmailLocationsResult GetEmailLocationsMetadata(string emailId);

        // Deletes by emailId alone, the same key that SaveEmailLocationsMetadata and
        // GetEmailLocationsMetadata use.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        void DeleteEmailLocationsMetadata(string emailId);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        bool GetPromptFileEmails();  

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        bool GetDeleteEmailsFromOutlook();

        [OperationContract]  
        [FaultContract(typeof(EchoingServiceFault))]
        void ShowUploadError(UploadErrorModel uploadErrorModel);

        // Returns a bare int, so a caller cannot tell an unset value from zero through this
        // contract.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        int GetMaxAllowedAttachmentNameLength();

        // includePathColumn defaults to false. GetDefaultColumnsForView takes the same arguments
        // but returns the list unwrapped.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        OperationResult<List<CustomProfileColumnInfo>> GetColumnsSettingForView(CustomColumnsViewType customColumnsViewType, VersionCustomColumnType versionCustomColumnType, bool includePathColumn = false);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        List<CustomProfileColumnInfo> GetDefaultColumnsForView(CustomColumnsViewType customColumnsViewType, VersionCustomColumnType versionCustomColumnType, bool includePathColumn = false);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        string CreateUniqueFolderInAttachmentsFolder();

        // Takes the file paths and an archive name, and returns a string from the service.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        string CreateZipArchive(List<string> files, string archiveName);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        bool GetShowExtOutlookFeatures();

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        bool GetAllowFolderViewUpdate();

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        RetainProfileAttributeMode GetRetainProfileAttributesMode();

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        bool GetShowCompareDocuments();

        // Sends both the original and the new name. The result is an OperationResult<bool>, not
        // the renamed item.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<bool> RenameDocument(string id, string originalDocumentName, string newDocumentName);

        // Same pattern as RenameDocument, but for a container identified by its StorageItemInfo.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<bool> RenameContainer(StorageItemInfo itemInfo, string originalName, string newName);

        // attachmentCreationDate is nullable, and the EchoingFileState must be a member known to
        // both ends. All seven arguments are required.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        DocumentAttachmentEchoInfo RegisterUniqueDocumentAttachment(
            string documentId, 
            string attachmentName, 
            string attachmentExtension, 
            string description,
            string type,
            DateTime? attachmentCreationDate,
            EchoingFileState attachmentState);

        // Identified by an attachment path string, the same key that ReadDocumentAttachment,
        // UpdateAttachmentState and UpdateAttachmentLastUsedDate take.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        void DeleteDocumentAttachment(string documentAttachmentPath);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        void UploadDocumentAttachment(DocumentAttachmentEchoInfo documentAttachmentEchoInfo);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        DocumentAttachmentEchoInfo ReadDocumentAttachment(string documentAttachmentPath);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        void UpdateAttachmentState(string documentAttachmentPath, EchoingFileState attachmentState);

        // The date travels as a long, so the caller and the service must agree on its unit, as
        // with the tick-based file time updates.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        void UpdateAttachmentLastUsedDate(string documentAttachmentPath, long attachmentLastUsedDate);

        // Overloaded by AuthenticateWithPkce below, which keeps the two wire names distinct.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        bool Authenticate(Uri redirectUri);
		
		[OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        OperationResult<List<StorageItemInfo>> GetRepositories();

        // Lists cabinets under one repository id, from the same StorageItemInfo model that
        // GetRepositories returns.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        OperationResult<List<StorageItemInfo>> GetCabinets(string parentRepositoryId);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        DocumentEchoInfo GetFreshDocumentEchoInfo(string filePath);

        // A third cabinet lookup besides GetCabinetInfo and GetCabinetMetadata, each with its own
        // result model.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<ShortCabinetMetadata> GetShortCabinetMetadata(string cabinetId);

        // NdSecurityTemplate resolves through the using alias to the REST client DTO.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<List<NdSecurityTemplate>> GetSecurityTemplates(string cabinetId);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<List<NdProfileTemplate>> GetProfileTemplates(string cabinetId);

        // The state must be an EchoingFileState member known to both ends. The updated
        // DocumentEchoInfo comes back wrapped.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<DocumentEchoInfo> UpdateDocumentState(string userId, string localPath, EchoingFileState state);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<bool> CheckForCabinetWithWorkspaces();

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<string> GetCurrentUserPrimaryCabinetId();

        // Task here is System.Threading.Tasks.Task through the using alias. WCF treats a Task
        // return as an asynchronous operation, so its reply, or its fault, arrives when the
        // returned task completes.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        Task CreateEmailWithDocumentsLinks(List<DocumentLinkInfo> documentLinksInfo);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        void CreateEmailWithDocumentsAttachments(List<EmailDocumentAttachmentInfo> documentsInfo);

        // Combines the arguments of CreateEmailWithDocumentsAttachments and
        // CreateEmailWithDocumentsLinks, but returns void rather than Task.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        void CreateEmailWithDocumentsAttachmentsAndLinks(List<EmailDocumentAttachmentInfo> documentsInfo, List<DocumentLinkInfo> documentLinksInfo);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<GrantAccessRequestInfo> GetGrantAccessRequestInfo(string resourceId, string operationId = null);

        // childAttributeValue defaults to null, matching AddWorkspaceToFavorites' way of naming a
        // workspace.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<GrantAccessRequestInfo> GetWorkspaceGrantAccessRequestInfo(string cabinetId, string parentAttributeValue, string childAttributeValue = null);

        // Sets a per-file bool state; ProcessDocumentClosure also has a
        // resetIndependentProcessLocker flag that defaults to false.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        void UpdateIndependentProcessLocker(string fileName, bool independentProcessLockerState);

        // Takes the same id and StorageItemType pair as GetStorageItemInfo but returns
        // NdDocumentInformation instead.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<NdDocumentInformation> GetItemInfo(string id, StorageItemType storageItemType);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<StorageItemInfo> GetStorageItemInfo(string id, StorageItemType storageItemType);
		
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        void ForceCloseAttachment(string fileName);

        // TargetProcessInfo describes the calling process, and the same type is the first argument
        // of every Log… operation here.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        void LogExceptionToSplunk(TargetProcessInfo targetProcessInfo, ExceptionInfo exceptionInfo);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        void LogLocalBackupFileCreated(TargetProcessInfo targetProcessInfo, LocalBackupFileCreated content);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        OutlookDocumentListPanelVisualParameters GetOutlookDocumentListVisualParameters();

        // Stores the panel parameters that GetOutlookDocumentListVisualParameters returns.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        void SaveOutlookDocumentListParameters(OutlookDocumentListPanelVisualParameters param);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        List<string> GetAllAvailableForOpeningExtensions();

        // allowClosed is a nullable bool that defaults to null, and the name is sent together with
        // the profile.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult SetDocumentInfo(string id, List<ProfileAttribute> profile, string name, bool? allowClosed = null);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<NdDocumentInformation> SetContainerInfo(StorageItemInfo itemInfo, List<ProfileAttribute> profile, string name);

        // ApiVersion must be a member known to both ends; the version itself is passed as a
        // string, not an int.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<DocumentPreviewResponse> GetDocumentPreviewUrl(string id, string version, ApiVersion apiVersion,
        	string operationId = null);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<UserInfo> GetUserInfoById(string userId);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        bool GetPreserveAttachmentMarkup();

        // operationId is optional, and the result is a list even though it is keyed by one
        // cabinet.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<List<DefaultCabinetTemplate>> GetDefaultTemplate(string cabinetId, string operationId = null);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        bool GetWordAllowBackgroundSaving();

        // The whole DocumentInfo is sent, not just an id, together with the response type.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        void RespondEmail(DocumentInfo email, EmailResponseType responseType);

        // Lock and Unlock return payload-free OperationResults; GetDocumentLockStatus reports the
        // state as a LockInfoModel.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult Lock(string id, string comment);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult Unlock(string id);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<LockInfoModel> GetDocumentLockStatus(string documentId);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<string> GetDocumentCabinetId(string documentId);

        // Like GetDocumentCabinetId, this returns a bare id string wrapped in OperationResult.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<string> GetDocumentRepositoryId(string documentId);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<SubContainersSearchInfo> GetSubContainersSearchInfo(string containerId, string operationId = null);

        // Takes the full StorageItemInfo and returns the CabinetInfo it belongs to.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<CabinetInfo> GetItemCabinet(StorageItemInfo model);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        void LogTimeBenchmarkForAction(TargetProcessInfo targetProcessInfo, TimeBenchmarkContent content);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        NdDocumentEchoInfo GetNdDocumentInfo(string documentId);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        void LogAddinLoadTime(TargetProcessInfo targetProcessInfo, AddinLoadTimeContent content);

        // The content type is named by its path below the EmailManagement namespace, which
        // resolves relative to the enclosing ZentaNor.Client namespace.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        void LogEmailAttachmentSavingInfo(TargetProcessInfo targetProcessInfo, EmailManagement.AttachMatch.SplunkModels.AttachMatchEventContent attachMatchEventContent);

		// DlpRuleCheckResult resolves through the using alias to the client-side models type.
		// repositoryId defaults to null.
		[OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<DlpRuleCheckResult> CheckRule(EnvelopeIdDescription envelopeId, DlpRules rule, string repositoryId = null);

        // Takes many envelope ids for one rule, and they are enumerated by the caller when the
        // message is built. The result type is BulkDlpRuleCheckResult, not a list of single
        // results.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<BulkDlpRuleCheckResult> BulkCheckRule(IEnumerable<EnvelopeIdDescription> envelopeIds, DlpRules rule, string repositoryId = null);

        // params exists only in C#: callers may list the rules inline, but the message carries an
        // ordinary array, and an empty array is a valid argument.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<DlpRuleCheckResult> CheckRulesOffline(EnvelopeIdDescription envelopeId, params DlpRules[] rules);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        bool IsMipEnabled(string repositoryId);
        
        // Returns the containers of one document as a list inside OperationResult.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<List<DocumentContainer>> GetDocumenContainers(string documentId);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        ConnectionToZentaNorState GetConnectionToZentaNorState();

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<List<UserGroup>> GetCabinetUserGroups(string cabinetId);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<List<UserGroupRights>> GetCabinetDefaultUserGroups(string cabinetId);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<List<NdUserInfo>> GetUserGroupMembers(string userGroupId);
        
        // profileAttributes is an IList<ProfileValue>, so the caller's list is copied into the
        // message and changes the service makes do not flow back. cabinetInfo is sent as a whole
        // object.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        OperationResult<ItemPermissionsInfo> GetDefaultACL(
        	string id, 
        	StorageItemType itemType, 
        	CabinetInfo cabinetInfo, 
        	IList<ProfileValue> profileAttributes);

       	// documentVersion is nullable but has no default, so callers must pass it explicitly, even
       	// as null.
       	[OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        void RegisterDocumentEmailCopyAction(string documentId, int? documentVersion, string historyAction);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        void RegisterDocumentEmailLinkAction(string documentId, string historyAction);

        // DocumentVersionShortInfo resolves through the using alias to the client-side models
        // type. count is a plain int that this contract does not bound.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        List<DocumentVersionShortInfo> GetTopProcessedVersionsInfo(int count);

        // The faults are declared in the reverse order here, which does not affect which faults
        // can be sent. count is required; the skip token, sorting and operationId default to null.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceRestResponseFault))]
        [FaultContract(typeof(EchoingServiceFault))]
        OperationResult<Tuple<string, List<StorageItemInfo>>> GetCollaborationSpaces(
        	string cabinetId, 
        	int count, 
        	string skipToken = null,
        	SortingInfo sortingInfo = null, 
        	string operationId = null);

        // Reads by cabinet id and item type, while UpdateCabinetOpenState writes by cabinet id
        // alone.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        bool GetCabinetOpenState(string cabinetId, StorageItemType itemType);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        void UpdateCabinetOpenState(string cabinetId, bool state);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        bool GetSecurityTemplatesVisibilitySetting();

        // nint is the C# alias for IntPtr, so its width follows the process, 32 or 64 bits. All
        // three arguments are optional.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        bool ShowLogin(nint? parentWindowHandle = null, bool showConfirmation = false, bool bypassOfflineMode = false);

        // Only the first four arguments are required. The two copy flags default to false, and
        // emailMetadata and emailSentDate default to null.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        OperationResult<DocumentInfo> UploadFile(string filePath, string documentName, StorageItemInfo filingContainer,
        	List<ProfileAttribute> attributes, EmailMetadata emailMetadata = null, DateTime? emailSentDate = null, 
        	bool waitForFileCopyingToEchoFolder = false, bool deleteFileAfterCopyingToEchoFolder = false);
        
        // Links a list of document ids to one document and returns a payload-free OperationResult.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        OperationResult LinkDocuments(string documentId, List<string> documentsForLinking);

        // operationId is optional and defaults to null.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        OperationResult<ContainerPermission> GetUserPermission(
        	string containerId, 
        	string operationId = null);

        // userId is part of the key along with the document and version, and the label comes back
        // as a bare string.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        string GetVersionLabel(string documentId, int versionNumber, string userId);

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        OperationResult<string> GetDocumentServiceRegion(string documentId);

        // operationId is optional; the locations come back as a list per repository.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        OperationResult<List<FlexStoreLocationInfo>> GetFlexStoreLocations(string repositoryId, string operationId = null);

        // The nullable result means null is a valid answer, separate from every
        // EmailSelectedSaveTypes member.
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        EmailSelectedSaveTypes? GetOutlookQuickSelectionRule();

        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        int GetOutlookEmailUploadLimit();

		[OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        RegionStates GetOutlookNavigationPaneRegionState();
		
		// Wire name GetUserInfoByToken keeps this apart from GetUserInfo(Uri, string, string);
		// both return the aliased NdUserInfo DTO.
		[OperationContract(Name = "GetUserInfoByToken")]
		[FaultContract(typeof(EchoingServiceFault))]
		[FaultContract(typeof(EchoingServiceRestResponseFault))]
		NdUserInfo GetUserInfo(string accessToken);
        
        // Wire name AuthenticateWithPkce keeps this apart from Authenticate(Uri); both return
        // bool.
        [OperationContract(Name = "AuthenticateWithPkce")]
		[FaultContract(typeof(EchoingServiceFault))]
		[FaultContract(typeof(EchoingServiceRestResponseFault))]
		bool Authenticate(PkceAuthorizationData authorizationData);            
		
		// The @ prefix lets the keyword lock serve as a parameter name; in the message the part is
		// named lock. Every argument after documentId is optional and defaults to null.
		[OperationContract]
		[FaultContract(typeof(EchoingServiceFault))]
		OperationResult<SecuredLinkModel> GetSecuredLink(
			string documentId,
			string password = null, 
			DateTime? expirationDate = null,
			bool? download = null,
			int? version = null,
			bool? @lock = null,
			bool? notifyMe = null);
		
		// Returns the aliased Task, so the reply arrives when the task completes. hostName and
		// userName are required, allowDownloadForSecuredLinks defaults to false, and the rest
		// default to null.
		[OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        Task CreateEmailWithDocumentsLinksExtendedAsync(
			List<DocumentLinkInfo> documentLinksInfo,
			string hostName, 
			string userName, 
			string subject = null, 
			List<string> recipients = null, 
			string text = null, 
			bool allowDownloadForSecuredLinks = false,
			DateTime? expirationDate = null);

		[OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        string GetCurrentUserName();

		// Takes a temporary file path along with the DocumentEchoInfo describing it.
		[OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        void CreateEmailWithDownloadedDocument(string tempFilePath, DocumentEchoInfo echoInfo);
		
		// bypassOfflineMode has no default here, unlike in ShowLogin, so every caller must state
		// it.
		[OperationContract]
		[FaultContract(typeof(EchoingServiceFault))]
		bool IsIntegrationDisabled(bool bypassOfflineMode);
		
		[OperationContract]
		[FaultContract(typeof(EchoingServiceFault))]
		bool IsOfflineMode();

		// Sets the state that IsOfflineMode returns, passed as a bool.
		[OperationContract]
		[FaultContract(typeof(EchoingServiceFault))]
		void SwitchOfflineMode(bool isOffline);

		// Keyed by folder id and view name; UpdateNdLocationColumnInfo writes the flag under the
		// same pair.
		[OperationContract]
		[FaultContract(typeof(EchoingServiceFault))]
		bool CheckNdLocationColumnAddedToFolder(string folderId, string viewName);
		
		[OperationContract]
		[FaultContract(typeof(EchoingServiceFault))]
		void UpdateNdLocationColumnInfo(string folderId, string viewName, bool hasBeenAdded);

		// Returns the aliased NdRefreshTokenResponse DTO, the same type that the
		// ProcessSaveTokenFor3dParty overload accepts.
		[OperationContract]
		[FaultContract(typeof(EchoingServiceFault))]
		NdRefreshTokenResponse ObtainAccessToken(PkceAuthorizationData authorizationData, string clientId, string clientSecret);
		
		[OperationContract]
		[FaultContract(typeof(EchoingServiceFault))]
		bool GetDeliverSecuredLinkEnabled();

		[OperationContract]
		[FaultContract(typeof(EchoingServiceFault))]
		bool GetDeDupeEML();

		[OperationContract]
		[FaultContract(typeof(EchoingServiceFault))]
		bool GetSaveEmailBodiesWithRdo();

		// operationId is optional; the container comes back as a StorageItemInfo.
		[OperationContract]
		[FaultContract(typeof(EchoingServiceFault))]
		[FaultContract(typeof(EchoingServiceRestResponseFault))]
		OperationResult<StorageItemInfo> GetContainerInfo(string id, string operationId = null);

		[OperationContract]
		[FaultContract(typeof(EchoingServiceFault))]
		bool GetConvertToMht();

		// Returns the extensions as one string, so its separator format is left to the two ends.
		[OperationContract]
		[FaultContract(typeof(EchoingServiceFault))]
		string GetCompareDialogExtendedExtensions();

		[OperationContract]
		[FaultContract(typeof(EchoingServiceFault))]
		bool GetFileSMIMEDecrypted();

		// Returns a bare list with no wrapper, so a failure surfaces only as EchoingServiceFault.
		[OperationContract]
		[FaultContract(typeof(EchoingServiceFault))]
		List<string> GetIdsOfEmailsToSave();

		// Takes no arguments, so the groups belong to whichever user the service considers
		// current.
		[OperationContract]
		[FaultContract(typeof(EchoingServiceFault))]
		[FaultContract(typeof(EchoingServiceRestResponseFault))]
		OperationResult<List<string>> GetUserGroups();
    }
}
