/*
 * Fronts the document-management backend for browsing, search, versions, lookups, recent
 * locations, email location metadata and link copying, mostly by forwarding to the injected
 * adapters. Listing calls (home, recent documents, folders, queries, workspaces, search) go to
 * Adapter or SearchResultProvider. Their item lists then pass through the SetCheckedOutInfo
 * overloads, which mark the items checked out by the current user. Recent-document lists are paged
 * 20 items at a time, with a numeric skip token built here from the running offset. Promote and
 * Demote write the new version label into the echoing and document-status stores after the server
 * call, and every clipboard copy writes its text on a dedicated STA thread and reports the outcome
 * through EventStream.
 */
using DecoratorAddin.Attributes;
using ZentaNor.Client.Common.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Interfaces.Converters;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Common.Contracts.Models.Search;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Decorators.Contract;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Enums.V1;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Rest.Contracts.Models.V2;
using SearchRequest = ZentaNor.Client.Common.Contracts.Models.SearchRequest;

namespace ZentaNor.Client.BusinessLogic
{
    /// <summary>
    /// Keeps no caches. Each call goes to an injected service, and the public service properties
    /// can be reassigned after construction, which changes where later calls go.
    /// </summary>
    public class NdFileExplorerAdapter : INdFileExplorerAdapter, IAreaAwareClass
    {
        /// <summary>
        /// Page size sent with every recently accessed, added, edited or opened request.
        /// ProcessRecentDocumentsResult also uses it as the threshold for deciding whether another
        /// page may follow.
        /// </summary>
        private const int RecentDocumentsPageSize = 20;

        /// <summary>
        /// Used only by Promote and Demote, to record a version's new label together with the
        /// current user id.
        /// </summary>
        private readonly IEchoingDataAdapter echoingDataAdapter;
        /// <summary>
        /// Receives version labels from Promote and Demote and supplies
        /// GetTopProcessedVersionsInfo.
        /// </summary>
        private readonly IDocumentStatusesAdapter documentStatusesAdapter;
        /// <summary>
        /// Logs clipboard write failures caught in CopyToClipboard.
        /// </summary>
        private readonly IExceptionLogger exceptionLogger;
        /// <summary>
        /// Called only from the STA worker thread that CopyToClipboard starts.
        /// </summary>
        private readonly IClipboardWrapper clipboardWrapper;
        /// <summary>
        /// Chooses between the local and the server source in GetRecentLocations.
        /// </summary>
        private readonly IInternetConnectionAdapter internetConnectionAdapter;

        /// <summary>
        /// Only stores its dependencies and makes no calls, so it places no ordering demands on
        /// those services. storageItemCovnerter becomes StorageItemCovnerter, the converter that
        /// turns recent-document list-view responses into items.
        /// </summary>
        public NdFileExplorerAdapter(
                        IEventStream eventStream,
                        IHostSettings hostSettings,
                        IUserSettingsAdapter userSettingsAdapter,
                        IUserAdapter userAdapter,
                        IZentaNorAdapter zentaNorAdapter,
                        SearchResultProvider searchResultProvider,
                        IOutlookItemLocationsMetadataAdapter outlookItemLocationsMetadataAdapter,
                        IRecentLocationsAdapter recentLocationsAdapter,
                        IProfileColumnsHelper profileColumnsHelper,
                        IRenviDexHandOffManager renviDexHandOffManager,
                        IListViewResponseConverter<IEnumerable<StorageItemInfo>> storageItemCovnerter,
                        ISplunkEventsPublisher splunkEventsPublisher,
                        IEchoingDataAdapter echoingDataAdapter,
                        IDocumentStatusesAdapter documentStatusesAdapter,
            IVisualSettings visualSettings,
            IExceptionLogger exceptionLogger,
            IClipboardWrapper clipboardWrapper,
            IInternetConnectionAdapter internetConnectionAdapter)
        {
            this.echoingDataAdapter = echoingDataAdapter;
            this.documentStatusesAdapter = documentStatusesAdapter;
            this.EventStream = eventStream;
            this.HostSettings = hostSettings;
            this.UserSettingsAdapter = userSettingsAdapter;
            this.UserAdapter = userAdapter;
            this.Adapter = zentaNorAdapter;
            this.SearchResultProvider = searchResultProvider;
            this.OutlookItemLocationsMetadataAdapter = outlookItemLocationsMetadataAdapter;
            this.RecentLocationsAdapter = recentLocationsAdapter;
            this.ProfileColumnsHelper = profileColumnsHelper;
            this.RenviDexHandOffManager = renviDexHandOffManager;
            this.StorageItemCovnerter = storageItemCovnerter;
            this.SplunkEventsPublisher = splunkEventsPublisher;
            this.VisualSettings = visualSettings;
            this.exceptionLogger = exceptionLogger;
            this.clipboardWrapper = clipboardWrapper;
            this.internetConnectionAdapter = internetConnectionAdapter;
        }

        /// <summary>
        /// Receives the GetLinkMessage and CopyIdMessage notifications, which are pushed from the
        /// clipboard worker thread, not from the caller's thread.
        /// </summary>
        public IEventStream EventStream { get; set; }
        public IHostSettings HostSettings { get; set; }
        public IUserSettingsAdapter UserSettingsAdapter { get; set; }
        public IUserAdapter UserAdapter { get; set; }
        /// <summary>
        /// The backend adapter that most members forward to unchanged.
        /// </summary>
        public IZentaNorAdapter Adapter { get; set; }
        /// <summary>
        /// Serves Search; the checked-out marking is applied to its results afterwards.
        /// </summary>
        public SearchResultProvider SearchResultProvider { get; set; }
        public IOutlookItemLocationsMetadataAdapter OutlookItemLocationsMetadataAdapter { get; set; }
        public IRecentLocationsAdapter RecentLocationsAdapter { get; set; }
        public IProfileColumnsHelper ProfileColumnsHelper { get; set; }
        public IRenviDexHandOffManager RenviDexHandOffManager { get; set; }
        public IListViewResponseConverter<IEnumerable<StorageItemInfo>> StorageItemCovnerter { get; set; }
        public DecoratorArea DecoratorArea { get; set; }
        public ISplunkEventsPublisher SplunkEventsPublisher { get; set; }
        public IVisualSettings VisualSettings { get; set; }

        /// <summary>
        /// Maps a tree node to its children. Null gives the repositories, a repository gives its
        /// cabinets, and a cabinet or shared cabinet gives its folders. Any other item type throws
        /// NotSupportedException. GetDirectories is the only caller in this class.
        /// </summary>
        private OperationResult<List<StorageItemInfo>> GetDirectoryContent(StorageItemInfo parentDirectory)
        {
            if (parentDirectory == null)
            {
                return Adapter.GetRepositories();
            }

            switch (parentDirectory.ItemType)
            {
                case StorageItemType.Repository:
                    return Adapter.GetCabinets(parentDirectory.Id);

                case StorageItemType.Cabinet:
                case StorageItemType.SharedCabinet:
                    return Adapter.GetCabinetFolders(parentDirectory.Id);

                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Unwraps a paged result (next skip token plus items) and marks its items. A result
        /// without a value counts as handled and returns true. GetQueryContent, Search and
        /// GetWorkspaceContent use this overload.
        /// </summary>
        private bool SetCheckedOutInfo(OperationResult<Tuple<string, List<StorageItemInfo>>> info, string operationId)
        {
            if (!info.HasResult)
                return true;

            return SetCheckedOutInfo(info.Result.Item2, operationId);
        }

        /// <summary>
        /// Home content arrives as several groups, and each group's list is marked separately. A
        /// user-id lookup can therefore happen once for every group that holds checked-out items.
        /// </summary>
        private void SetCheckedOutInfo(OperationResult<List<Tuple<string, List<StorageItemInfo>>>> info)
        {
            if (!info.HasResult)
                return;

            foreach (Tuple<string, List<StorageItemInfo>> tuple in info.Result)
            {
                SetCheckedOutInfo(tuple.Item2);
            }
        }

        private void SetCheckedOutInfo(OperationResult<List<StorageItemInfo>> info)
        {
            if (!info.HasResult)
                return;

            SetCheckedOutInfo(info.Result);
        }

        /// <summary>
        /// Sets SelfCheckedout on each checked-out item to whether CheckedOutBy equals the current
        /// user id, using ordinal, case-sensitive string equality. Items that are not checked out
        /// keep their flag. The user is fetched only when at least one item is checked out, so a
        /// list with none makes no user call. Example: with user id "u1", an item checked out by
        /// "u1" gets true and one checked out by "u2" gets false.
        /// </summary>
        private bool SetCheckedOutInfo(List<StorageItemInfo> items, string operationId = null)
        {
            // The query is deferred, so Any and the foreach below each run the IsCheckedOut filter
            // over the list again.
            var checkedOut = items.Where(x => x.IsCheckedOut);

            if (checkedOut.Any())
            {
                // One blocking user lookup per list, not per item.
                var currentuser = UserAdapter.GetCurrentUserId().Result;
                // Without a user id, existing flags are left as they were rather than being reset
                // to false.
                if (!string.IsNullOrWhiteSpace(currentuser))
                {
                    foreach (var i in checkedOut)
                    {
                        i.SelfCheckedout = i.CheckedOutBy == currentuser;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Collects the custom profile attribute ids of the selected columns, which the listing
        /// calls pass on to the backend. It returns null when the column settings can't be read,
        /// and an empty list when no selected column has a custom attribute id. Callers pass either
        /// value straight on.
        /// </summary>
        private List<int> GetCustomAttributeIdsToLoad()
        {
            var customColumns = ProfileColumnsHelper.GetSelectedProfileColumns();

            if (!customColumns.HasResult)
            {
                return null;
            }

            // Columns without a CustomProfileAttrbiuteId are dropped, so only the custom attribute
            // columns contribute ids.
            var attributesToLoad =
                customColumns.Result
                    .Where(column => column.CustomProfileAttrbiuteId.HasValue)
                    .Select(column => column.CustomProfileAttrbiuteId.Value).ToList();
            return attributesToLoad;
        }

        /// <summary>
        /// Turns the token from the previous page back into an offset. A null, blank or non-numeric
        /// token gives null. The backend receives that null as it is, and it counts as offset 0
        /// when the next token is built.
        /// </summary>
        private int? ParseRecentDocumentsSkipToken(string skipToken)
        {
            if (!string.IsNullOrWhiteSpace(skipToken) && int.TryParse(skipToken, out int skip))
            {
                return skip;
            }

            return null;
        }

        /// <summary>
        /// Converts a raw list-view page into items, marks the checked-out ones and attaches the
        /// token for the next page. A page of at least RecentDocumentsPageSize items may have more
        /// after it, so the next token is the old offset plus the count. A shorter page gives an
        /// empty token. Example: skip 40 with 20 items gives "60", no skip with 20 items gives
        /// "20", and skip 40 with 7 items gives "".
        /// </summary>
        private OperationResult<Tuple<string, List<StorageItemInfo>>> ProcessRecentDocumentsResult(
            OperationResult<ListViewResponse> result,
            int? skip)
        {
            return result.ContinueWith(response =>
            {
                // ToList materializes the converted sequence, so the count, the marking and the
                // returned list all see the same item objects.
                var processedResult = StorageItemCovnerter.Convert(response).ToList();

                SetCheckedOutInfo(processedResult);

                var nextSkipToken = processedResult.Count >= RecentDocumentsPageSize
                    ? ((skip ?? 0) + processedResult.Count).ToString()
                    : string.Empty;

                return Tuple.Create(nextSkipToken, processedResult);
            });
        }

        /// <summary>
        /// The Aspect attribute attaches IClearRecentLocationsOnServerErrorDecorator around this
        /// call at priority 3. GetDirectories, GetQueryContent and GetWorkspaceContent carry the
        /// same decoration.
        /// </summary>
        [Aspect(Decorators = new[] { typeof(IClearRecentLocationsOnServerErrorDecorator) }, AspectPriority = 3)]
        public OperationResult<List<NdPathItem>> GetItemPath(StorageItemInfo storageItem)
        {
            return Adapter.GetItemPath(storageItem);
        }

        /// <summary>
        /// Sends the selected custom attribute ids with the request. It marks checked-out items in
        /// every returned group, then returns the same result object.
        /// </summary>
        public OperationResult<List<Tuple<string, List<StorageItemInfo>>>> GetHomeContent(string documentTypeFilter)
        {
            var result = Adapter.GetHomeContent(documentTypeFilter, GetCustomAttributeIdsToLoad());
            SetCheckedOutInfo(result);
            return result;
        }

        /// <summary>
        /// Fetches one page of recently accessed documents. The skip token becomes a numeric
        /// offset, the page size is fixed at RecentDocumentsPageSize, and
        /// ProcessRecentDocumentsResult converts the response and adds the next-page token.
        /// </summary>
        public OperationResult<Tuple<string, List<StorageItemInfo>>> GetRecentlyAccessedDocuments(string documentTypeFilter, bool loadEmailAttributes, SortingInfo sortingInfo, string skiptoken, string operationId)
        {
            int? skip = ParseRecentDocumentsSkipToken(skiptoken);
            var result = Adapter.GetRecentlyAccessedDocuments(
                documentTypeFilter,
                loadEmailAttributes,
                GetCustomAttributeIdsToLoad(),
                RecentDocumentsPageSize,
                sortingInfo,
                skip,
                operationId);

            return ProcessRecentDocumentsResult(result, skip);
        }

        /// <summary>
        /// Uses the same paging and conversion as GetRecentlyAccessedDocuments; only the backend
        /// list differs.
        /// </summary>
        public OperationResult<Tuple<string, List<StorageItemInfo>>> GetRecentlyAddedDocuments(string documentTypeFilter, bool loadEmailAttributes, SortingInfo sortingInfo, string skiptoken, string operationId)
        {
            int? skip = ParseRecentDocumentsSkipToken(skiptoken);

            var result = Adapter.GetRecentlyAddedDocuments(
                documentTypeFilter,
                loadEmailAttributes,
                GetCustomAttributeIdsToLoad(),
                RecentDocumentsPageSize,
                sortingInfo,
                skip,
                operationId);

            return ProcessRecentDocumentsResult(result, skip);
        }

        /// <summary>
        /// Same flow, for recently edited documents.
        /// </summary>
        public OperationResult<Tuple<string, List<StorageItemInfo>>> GetRecentlyEditedDocuments(string documentTypeFilter, bool loadEmailAttributes, SortingInfo sortingInfo, string skiptoken, string operationId)
        {
            int? skip = ParseRecentDocumentsSkipToken(skiptoken);

            var result = Adapter.GetRecentlyEditedDocuments(
                documentTypeFilter,
                loadEmailAttributes,
                GetCustomAttributeIdsToLoad(),
                RecentDocumentsPageSize,
                sortingInfo,
                skip,
                operationId);

            return ProcessRecentDocumentsResult(result, skip);
        }

        /// <summary>
        /// Same flow, for recently opened documents.
        /// </summary>
        public OperationResult<Tuple<string, List<StorageItemInfo>>> GetRecentlyOpenedDocuments(string documentTypeFilter, bool loadEmailAttributes, SortingInfo sortingInfo, string skiptoken, string operationId)
        {
            int? skip = ParseRecentDocumentsSkipToken(skiptoken);

            var result = Adapter.GetRecentlyOpenedDocuments(
                documentTypeFilter,
                loadEmailAttributes,
                GetCustomAttributeIdsToLoad(),
                RecentDocumentsPageSize,
                sortingInfo,
                skip,
                operationId);
            return ProcessRecentDocumentsResult(result, skip);
        }

        public OperationResult<List<StorageItemInfo>> GetFavoriteWorkspaces(string cabinetId)
        {
            return Adapter.GetFavoriteWorkspaces(cabinetId);
        }

        public OperationResult<List<StorageItemInfo>> GetRecentWorkspaces(string cabinetId)
        {
            return Adapter.GetRecentWorkspaces(cabinetId);
        }

        /// <summary>
        /// The node-type rules, including the exception for unsupported types, come from
        /// GetDirectoryContent.
        /// </summary>
        [Aspect(Decorators = new[] { typeof(IClearRecentLocationsOnServerErrorDecorator) }, AspectPriority = 3)]
        public OperationResult<List<StorageItemInfo>> GetDirectories(StorageItemInfo parentDirectory)
        {
            return GetDirectoryContent(parentDirectory);
        }

        /// <summary>
        /// Lists a folder, saved search, collaboration space or collaboration space folder, one
        /// page per call using the caller's skip token, and marks checked-out items in the result.
        /// storageItem is dereferenced at once, so it must not be null. Any other item type throws
        /// NotSupportedException.
        /// </summary>
        [Aspect(Decorators = new[] { typeof(IClearRecentLocationsOnServerErrorDecorator) }, AspectPriority = 3)]
        public OperationResult<Tuple<string, List<StorageItemInfo>>> GetQueryContent(
            StorageItemInfo storageItem,
            string documentTypeFilter,
            bool loadEmailAttributes,
            bool foldersOnly,
            SortingInfo sortingInfo,
            string skipToken,
            string operationId)
        {
            OperationResult<Tuple<string, List<StorageItemInfo>>> result = null;

            // In folders-only mode, null is sent instead of custom attribute ids and the
            // profile-columns read is skipped.
            var customColumns = foldersOnly ? null : GetCustomAttributeIdsToLoad();
            switch (storageItem.ItemType)
            {
                case StorageItemType.Folder:
                case StorageItemType.SavedSearch:
                case StorageItemType.CollaborationSpaceFolder:
                    result = Adapter.GetQueryItemContent(
                        storageItem.Id,
                        storageItem.ItemType,
                        foldersOnly,
                        documentTypeFilter,
                        loadEmailAttributes,
                        customColumns,
                        sortingInfo,
                        skipToken,
                        operationId);
                    break;

                // A collaboration space in folders-only mode goes to a containers call that takes
                // only the id and operation id, so filter, sorting and skip token are not sent.
                // Otherwise it is listed like a folder.
                case StorageItemType.CollaborationSpace:
                    if (foldersOnly)
                    {
                        result = Adapter.GetCollaborationSpaceContainers(storageItem.Id, operationId);
                        break;
                    }

                    result = Adapter.GetQueryItemContent(
                        storageItem.Id,
                        storageItem.ItemType,
                        foldersOnly,
                        documentTypeFilter,
                        loadEmailAttributes,
                        customColumns,
                        sortingInfo,
                        skipToken,
                        operationId);
                    break;
                default:
                    throw new NotSupportedException();
            }

            // Cancelled results are returned without their items being marked.
            if (result.Status != OperationStatus.Cancelled && !SetCheckedOutInfo(result, operationId))
            {
                result.Status = OperationStatus.Cancelled;
                return result;
            }

            return result;
        }

        /// <summary>
        /// Runs the query through SearchResultProvider, then marks checked-out items in the
        /// returned page. As in GetQueryContent, folders-only searches skip loading the custom
        /// attribute ids.
        /// </summary>
        public OperationResult<Tuple<string, List<StorageItemInfo>>> Search(
            SearchRequest searchRequest, bool foldersOnly,
            string documentTypeFilter, bool loadEmailAttributes, SortingInfo sortingInfo, string skipToken, string operationId)
        {
            var customColumns = foldersOnly ? null : GetCustomAttributeIdsToLoad();

            var result = SearchResultProvider.Search(searchRequest, foldersOnly, documentTypeFilter, loadEmailAttributes, customColumns, sortingInfo, skipToken, operationId);
            SetCheckedOutInfo(result, operationId);
            return result;
        }

        /// <summary>
        /// Paged overload. It forwards the page number, with a fixed 0 in the next argument
        /// position of the adapter call.
        /// </summary>
        public OperationResult<List<LookupItem>> GetLookups(string repositoryId, int attributeId, string parentAttributeValue, string filter, int page,
            NdLookupOrderByType? orderBy = null, bool includeClosedItems = false, string operationId = null)
        {
            return Adapter.GetLookup(repositoryId, attributeId, parentAttributeValue, filter, page, 0, orderBy, includeClosedItems, operationId);
        }

        /// <summary>
        /// Count-based overload. lookupCount, which defaults to 0, goes where the other overload
        /// sends the page, and the call resolves to the adapter's shorter GetLookup signature.
        /// </summary>
        public OperationResult<List<LookupItem>> GetLookups(string repositoryId, int attributeId, string parentAttributeValue, string filter,
            NdLookupOrderByType? orderBy = null, int lookupCount = 0, bool includeClosedItems = false, string operationId = null)
        {
            return Adapter.GetLookup(repositoryId, attributeId, parentAttributeValue, filter, lookupCount, orderBy, includeClosedItems, operationId);
        }

        /// <summary>
        /// A FailedSearch status is not passed on. It is replaced by
        /// OperationResult.Successful&lt;LookupItem&gt;() built with no value, so callers see
        /// success. Every other status, including other failures, is returned as the adapter gave
        /// it.
        /// </summary>
        public OperationResult<LookupItem> GetLookupItem(string repositoryId, int attributeId, string parentAttributeValue, string value)
        {
            var result = Adapter.GetLookupItem(repositoryId, attributeId, parentAttributeValue, value);
            if (result.Status != OperationStatus.FailedSearch)
                return result;

            return OperationResult.Successful<LookupItem>();
        }

        public OperationResult<NdVersionList> GetVersionsList(string documentId, string operationId = null)
        {
            return Adapter.GetVersionsList(documentId, operationId);
        }

        public OperationResult<NdVersionInformation> GetVersionInfo(string documentId, int versionNumber, bool clearCache = false)
        {
            return Adapter.GetVersionInfo(documentId, versionNumber, clearCache);
        }

        public OperationResult<NdDocumentStat> SetOfficialVersion(string id, int version)
        {
            return Adapter.SetOfficialVersion(id, version);
        }

        /// <summary>
        /// Forwards to the adapter with fixed values (false, false, true) in its extra positional
        /// flags. Only the id, version, optional attributes, version specificity, deletion check
        /// and operation id come from the caller.
        /// </summary>
        public OperationResult<DocumentInfo> GetDocumentInfo(string id, int? versionNumber = null, List<OptionalAttributes> optionalAttributes = null, bool isVersionSpecific = true, bool checkDocumentOrVersionIsDeleted = false, string operationId = null)
        {
            return Adapter.GetDocumentInfo(id, versionNumber, false, operationId, false, true, optionalAttributes, isVersionSpecific, checkDocumentOrVersionIsDeleted);
        }

        public OperationResult<NdDocumentStat> UpdateVersionInfo(string documentId, int versionNumber, string description, string versionName = null)
        {
            return Adapter.UpdateVersionInfo(documentId, versionNumber, description, versionName);
        }

        /// <summary>
        /// After the server promotes the version, the current user id is fetched. The version label
        /// is then written to both the echoing data store and the document status store.
        /// </summary>
        public OperationResult<DocumentInfo> Promote(string id, int latestVersionNumber, List<OptionalAttributes> optionalAttributes = null)
        {
            return Adapter.Promote(id, latestVersionNumber, optionalAttributes).ContinueWith(info =>
            {
                UserAdapter.GetCurrentUserId().ContinueWith(userId =>
                {
                    // The label comes from the returned version list, matched on
                    // latestVersionNumber. It is null when the list is null or has no such
                    // version.
                    var description = info.Versions.Versions?.FirstOrDefault(version => version.Number == latestVersionNumber)?.Label;
                    echoingDataAdapter.UpdateVersionLabel(
                        id,
                        latestVersionNumber,
                        userId,
                        description,
                        info.Versions.LatestVersionLabel);
                    documentStatusesAdapter.SetVersionLabel(id, latestVersionNumber, description);
                });

                // The inner continuation's own result is discarded, so the value returned is the
                // promoted document info, not the outcome of the label updates.
                return info;
            });
        }

        /// <summary>
        /// Mirrors Promote: the label for latestVersionNumber is propagated to the same two stores
        /// after the demote call.
        /// </summary>
        public OperationResult<DocumentInfo> Demote(string id, int latestVersionNumber, List<OptionalAttributes> optionalAttributes = null)
        {
            return Adapter.Demote(id, latestVersionNumber, optionalAttributes).ContinueWith(info =>
            {
                UserAdapter.GetCurrentUserId().ContinueWith(userId =>
                {
                    var description = info.Versions.Versions?.FirstOrDefault(version => version.Number == latestVersionNumber)?.Label;
                    echoingDataAdapter.UpdateVersionLabel(
                        id,
                        latestVersionNumber,
                        userId,
                        description,
                        info.Versions.LatestVersionLabel);
                    documentStatusesAdapter.SetVersionLabel(id, latestVersionNumber, description);
                });

                return info;
            });
        }

        public void UpdateRecentLocation(RecentLocationStorageInfo item, string operationId = null)
        {
            RecentLocationsAdapter.UpdateCommonRecentLocation(item, operationId);
        }

        /// <summary>
        /// Offline, recent locations come from RecentLocationsAdapter's common store; online, they
        /// come from the server through Adapter. Connectivity is checked on every call.
        /// </summary>
        public OperationResult<List<RecentLocationStorageInfo>> GetRecentLocations()
        {
            if (!internetConnectionAdapter.IsInternetConnected())
            {
                return RecentLocationsAdapter.GetCommonRecentLocations();
            }

            return Adapter.GetRecentLocations();
        }

        /// <summary>
        /// Suggestions, retained attributes and recent-location updates below go straight to
        /// RecentLocationsAdapter without involving Adapter.
        /// </summary>
        public OperationResult<List<RecentLocationStorageInfo>> GetSuggestiveRecentLocationsForEmailAddress(string emailAddress)
        {
            return RecentLocationsAdapter.GetSuggestiveRecentLocationsForEmailAddress(emailAddress);
        }

        public OperationResult<NdProfileTemplate> GetLocationRetainedAttributes(string emailAddress, string locationId)
        {
            return RecentLocationsAdapter.GetLocationRetainedAttributes(emailAddress, locationId);
        }

        public OperationResult<RecentLocationStorageInfo> GetLastSuggestedWorkspace(string emailAddress, List<ProfileAttributeValue> workspaceAttributes, string cabinetId)
        {
            return RecentLocationsAdapter.GetLastSuggestedWorkspace(emailAddress, workspaceAttributes, cabinetId);
        }

        public OperationResult<bool> CheckForCabinetWithWorkspaces()
        {
            return Adapter.CheckForCabinetWithWorkspaces();
        }

        public void UpdateSuggestiveRecentLocation(RecentLocationStorageInfo recentLocationInfo, bool saveLocationWithProfile, string emailAddress)
        {
            RecentLocationsAdapter.UpdateSuggestiveRecentLocation(recentLocationInfo, saveLocationWithProfile, emailAddress);
        }

        public void DeleteSuggestedRecentLocation(string id)
        {
            RecentLocationsAdapter.RemoveRecentLocationFromRecents(id);
        }

        public void SaveDialogViewProperties(string viewTypeName, DialogVisualParameters dialogVisualParameters)
        {
            UserSettingsAdapter.SaveDialogViewProperties(viewTypeName, dialogVisualParameters);
        }

        public DialogVisualParameters LoadDialogViewProperties(string viewTypeName)
        {
            return UserSettingsAdapter.LoadDialogViewProperties(viewTypeName);
        }

        public OperationResult<List<DocumentAttachment>> GetAttachments(string id, string operationId = null)
        {
            return Adapter.GetAttachments(id, operationId);
        }

        public OperationResult<AdvancedSearchParameters> LoadAdvancedSearchProperties(string cabinetId)
        {
            return UserSettingsAdapter.LoadAdvancedSearchProperties(cabinetId);
        }

        public void SaveAdvancedSearchProperties(string cabinetId, AdvancedSearchParameters advancedSearchParameters)
        {
            UserSettingsAdapter.SaveAdvancedSearchProperties(cabinetId, advancedSearchParameters);
        }

        public void SetDefaultNavigationLocation(string navigationLocation)
        {
            UserSettingsAdapter.SetDefaultNavigationLocation(navigationLocation);
        }

        public OperationResult<string> GetDefaultNavigationLocation()
        {
            return UserSettingsAdapter.GetDefaultNavigationLocation();
        }

        /// <summary>
        /// Wraps whatever SetUserDefaultSortScope returns in a new OperationResult through its
        /// constructor.
        /// </summary>
        public OperationResult SetMyDefaultSortScope(bool useSortByKey)
        {
            return new OperationResult(UserSettingsAdapter.SetUserDefaultSortScope(useSortByKey));
        }

        public OperationResult<bool> IsDefaultSortByKey()
        {
            return UserSettingsAdapter.IsDefaultSortByKey();
        }

        /// <summary>
        /// Lists a workspace either as its containers or as its documents, chosen by viewType, then
        /// marks checked-out items. Only the documents view sends filter, sorting, skip token and
        /// custom attribute ids; the containers view sends just the workspace id and operation id.
        /// Any other view type throws NotSupportedException.
        /// </summary>
        [Aspect(Decorators = new[] { typeof(IClearRecentLocationsOnServerErrorDecorator) }, AspectPriority = 3)]
        public OperationResult<Tuple<string, List<StorageItemInfo>>> GetWorkspaceContent(
            StorageItemInfo storageItem,
            string documentTypeFilter,
            bool loadEmailAttributes,
            bool foldersOnly,
            WorkspacesViewTypes viewType,
            SortingInfo sortingInfo,
            string skipToken,
            string operationId)
        {
            OperationResult<Tuple<string, List<StorageItemInfo>>> result = null;
            switch (viewType)
            {
                case WorkspacesViewTypes.Containers:
                    result = Adapter.GetWorkspaceContent(storageItem.Id, operationId);
                    break;

                case WorkspacesViewTypes.Documents:
                    result = Adapter.GetWorkspaceDocuments(
                        storageItem.Id,
                        documentTypeFilter,
                        loadEmailAttributes,
                        GetCustomAttributeIdsToLoad(),
                        sortingInfo,
                        skipToken,
                        operationId);
                    break;

                default:
                    throw new NotSupportedException();
            }

            SetCheckedOutInfo(result, operationId);
            return result;
        }

        /// <summary>
        /// Forwards the same operationId that the listing and search calls receive.
        /// </summary>
        public void CancelOperation(string operationId)
        {
            Adapter.CancelOperation(operationId);
        }

        public OperationResult<StorageItemInfo> CreateFolder(string folderName, StorageItemInfo locationInfo, string cabinetId)
        {
            return Adapter.CreateFolder(folderName, locationInfo, cabinetId);
        }

        public OperationResult<List<NdDocumentPermission>> GetItemPermissions(StorageItemInfo itemInfo)
        {
            return Adapter.GetItemPermissions(itemInfo);
        }

        /// <summary>
        /// Builds a link for the configured host and optional version, then copies it. A blank id
        /// does nothing and pushes no message. The GetLinkMessage records whether the clipboard
        /// write succeeded and marks the link as single-document.
        /// </summary>
        public void CopyDocumentLinkToClipboard(string documentId, int? version = null)
        {
            if (!string.IsNullOrWhiteSpace(documentId))
            {
                var docLink = DocumentLinkHelper.GetDocumentLink(documentId, HostSettings.Host, version);
                CopyToClipboard(docLink, result =>
                    EventStream.Push(new GetLinkMessage() { IsSuccessful = result, IsMultiDocumentLink = false }));
            }
        }

        /// <summary>
        /// GetContainerLink returns an empty string for a blank id, and in that case nothing is
        /// copied and no message is pushed.
        /// </summary>
        public void CopyContainerLinkToClipboard(string containerId, StorageItemType containerType)
        {
            var containerLink = GetContainerLink(containerId, containerType);

            if (!string.IsNullOrWhiteSpace(containerLink))
            {
                CopyToClipboard(containerLink, result =>
                    EventStream.Push(new GetLinkMessage() { IsSuccessful = result, IsContainerId = true, IsMultiDocumentLink = false }));
            }
        }

        /// <summary>
        /// Cabinet and shared cabinet ids get a cabinet link, and every other container type gets a
        /// container link. In both cases the id first goes through TrimEnvelopeId. A null or blank
        /// id returns an empty string instead of a link.
        /// </summary>
        public string GetContainerLink(string containerId, StorageItemType containerType)
        {
            if (!string.IsNullOrWhiteSpace(containerId))
            {
                var isCabinet = containerType == StorageItemType.Cabinet ||
                                containerType == StorageItemType.SharedCabinet;

                return isCabinet
                    ? DocumentLinkHelper.GetCabinetLink(containerId.TrimEnvelopeId(), HostSettings.Host)
                    : DocumentLinkHelper.GetContainerLink(containerId.TrimEnvelopeId(), HostSettings.Host);
            }

            return string.Empty;
        }

        /// <summary>
        /// Builds one filter link covering all the given ids, and does nothing for a null or empty
        /// sequence. The message is flagged as a multi-document link.
        /// </summary>
        public void CopyGroupLinkToClopboard(IEnumerable<string> documentIds)
        {
            if (documentIds != null && documentIds.Any())
            {
                var docLink = DocumentLinkHelper.GetFilterLink(documentIds, HostSettings.Host);

                CopyToClipboard(docLink, result =>
                    EventStream.Push(new GetLinkMessage() { IsSuccessful = result, IsMultiDocumentLink = true }));
            }
        }

        /// <summary>
        /// Copies the raw id with no link built; a blank id is ignored.
        /// </summary>
        public void CopyDocumentIdToClipboard(string id)
        {
            if (!string.IsNullOrWhiteSpace(id))
            {
                CopyToClipboard(id, result =>
                    EventStream.Push(new CopyIdMessage() { IsSuccessful = result, IsMultiIds = false }));
            }
        }

        /// <summary>
        /// Same as CopyDocumentIdToClipboard, except that the message is flagged as a container id.
        /// </summary>
        public void CopyContainerIdToClipboard(string id)
        {
            if (!string.IsNullOrWhiteSpace(id))
            {
                CopyToClipboard(id, result =>
                    EventStream.Push(new CopyIdMessage() { IsSuccessful = result, IsContainerId = true, IsMultiIds = false }));
            }
        }

        /// <summary>
        /// Takes an already-joined string of ids, copies it as it is and flags the message as
        /// multiple ids.
        /// </summary>
        public void CopyMultipleDocumentsIdsToClipboard(string ids)
        {
            if (!string.IsNullOrWhiteSpace(ids))
            {
                CopyToClipboard(ids, result =>
                    EventStream.Push(new CopyIdMessage() { IsSuccessful = result, IsMultiIds = true }));
            }
        }

        /// <summary>
        /// Writes the text to the clipboard on a new thread in a single-threaded apartment, because
        /// Windows clipboard access needs an STA thread whatever the caller's apartment. Join
        /// blocks until the write and postAction finish, so the caller sees a synchronous call,
        /// while postAction itself runs on the worker thread. A failed write is logged and reported
        /// through postAction as false.
        /// </summary>
        private void CopyToClipboard(string text, Action<bool> postAction)
        {
            var thread = new Thread(() =>
            {
                try
                {
                    clipboardWrapper.SetText(text);
                    postAction?.Invoke(true);
                }
                catch (Exception e)
                {
                    exceptionLogger.Log(e, true);
                    postAction?.Invoke(false);
                }
            });

            // The apartment state has to be set before Start; setting it afterwards throws.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
        }

        /// <summary>
        /// Fetches the current user's info first, and the copy request is made inside its
        /// continuation with the user's display name.
        /// </summary>
        public OperationResult<StorageItemInfo> CreateDocumentCopy(CopyDocumentRequestData copyDocumentRequestData)
        {
            return UserAdapter.GetCurrentUserInfo().ContinueWith(userInfo =>
                    Adapter.CreateDocumentCopy(copyDocumentRequestData, userInfo.DisplayName));
        }

        /// <summary>
        /// Location metadata is kept per user, so the current user id is fetched first and passed
        /// along with the email id.
        /// </summary>
        public void SaveEmailLocationsMetadata(string emailId, List<LocationModel> locationsMetadata, bool treatAsOutgoing)
        {
            UserAdapter.GetCurrentUserId().ContinueWith(userId =>
            {
                OutlookItemLocationsMetadataAdapter.SaveEmailLocationsMetadata(emailId, locationsMetadata, userId, treatAsOutgoing);
            });
        }

        /// <summary>
        /// Reads the email's stored locations for the current user. When the combined result
        /// carries no value, the method returns an Error state with an empty location list instead
        /// of the failed result.
        /// </summary>
        public ObtainEmailLocationsResult GetEmailLocationsMetadata(string emailId)
        {
            var result = UserAdapter.GetCurrentUserId().ContinueWith(userId =>
            {
                return OutlookItemLocationsMetadataAdapter.GetEmailLocationsMetadata(emailId, userId);
            });

            if (!result.HasResult)
            {
                return new ObtainEmailLocationsResult(ObtainEmailLocationsState.Error, new List<LocationModel>(), null);
            }

            return result.Result;
        }

        /// <summary>
        /// Returns Result of the combined user-id and metadata call directly; unlike
        /// GetEmailLocationsMetadata, no fallback value is built.
        /// </summary>
        public List<string> GetIdsOfEmailsToSave()
        {
            return UserAdapter.GetCurrentUserId().ContinueWith(userId =>
            {
                return OutlookItemLocationsMetadataAdapter.GetIdsOfEmailsToSave(userId);
            }).Result;
        }

        /// <summary>
        /// Deletes the stored locations for this email under the current user id, fetched first.
        /// </summary>
        public void DeleteEmailLocationsMetadata(string emailId)
        {
            UserAdapter.GetCurrentUserId().ContinueWith(userId =>
            {
                OutlookItemLocationsMetadataAdapter.DeleteEmailLocationsMetadata(emailId, userId);
            });
        }

        public OperationResult<List<CustomProfileColumnInfo>> GetColumnsSettingForView(CustomColumnsViewType customColumnsViewType,
            VersionCustomColumnType versionCustomColumnType, bool includePathColumn = false)
        {
            return ProfileColumnsHelper.GetSelectedProfileColumns(customColumnsViewType, versionCustomColumnType, false, includePathColumn);
        }

        public List<CustomProfileColumnInfo> GetDefaultColumnsForView(CustomColumnsViewType customColumnsViewType,
            VersionCustomColumnType versionCustomColumnType, bool includePathColumn = false)
        {
            return ProfileColumnsHelper.GetDefaultColumns(customColumnsViewType, versionCustomColumnType, includePathColumn);
        }

        public OperationResult<string> GetCurrentUserId()
        {
            return UserAdapter.GetCurrentUserId();
        }

        public OperationResult<MembershipModel> GetMembership(string operationId = null)
        {
            return Adapter.GetMembership(operationId);
        }

        public OperationResult<List<StorageItemInfo>> GetRepositories()
        {
            return Adapter.GetRepositories();
        }

        public OperationResult<List<StorageItemInfo>> GetCabinets(string parentRepositoryId)
        {
            return Adapter.GetCabinets(parentRepositoryId);
        }

        /// <summary>
        /// Reads the user info and turns its PrimaryCabinet into the result. When ToResult yields
        /// null, a new result carries over the user-info call's status and message.
        /// </summary>
        public OperationResult<string> GetCurrentUserPrimaryCabinetId()
        {
            var userInfo = Adapter.GetUserInfo();
            return userInfo?.ToResult()?.PrimaryCabinet.ToOperationResult() ?? new OperationResult<string>
            {
                Status = userInfo.Status,
                StatusMessage = userInfo.StatusMessage,
            };
        }

        public void RegisterDocumentEmailCopyAction(string documentId, int? documentVersion, string historyAction)
        {
            Adapter.RegisterDocumentEmailCopyAction(documentId, documentVersion, historyAction);
        }

        public void RegisterDocumentEmailLinkAction(string documentId, string historyAction)
        {
            Adapter.RegisterDocumentEmailLinkAction(documentId, historyAction);
        }

        public OutlookDocumentListPanelVisualParameters GetOutlookDocumentListVisualParameters()
        {
            return UserSettingsAdapter.LoadOutlookDocumentListProperties();
        }

        public void SaveOutlookDocumentListParameters(OutlookDocumentListPanelVisualParameters param)
        {
            UserSettingsAdapter.SaveOutlookDocumentListProperties(param);
        }

        public List<string> GetAllAvailableForOpeningExtensions()
        {
            return RenviDexHandOffManager.GetAllAvailableForOpeningExtensions();
        }

        public OperationResult<SubContainersSearchInfo> GetSubContainersSearchInfo(string containerId, string operationId = null)
        {
            return Adapter.GetSubContainersSearchInfo(containerId, operationId);
        }

        public OperationResult<CabinetInfo> GetItemCabinet(StorageItemInfo model)
        {
            return Adapter.GetStorageItemCabinetInfo(model);
        }

        public OperationResult<List<DocumentContainer>> GetDocumenContainers(string documentId)
        {
            return Adapter.GetDocumenContainers(documentId);
        }

        /// <summary>
        /// ToList builds a new list from the adapter's sequence for the caller.
        /// </summary>
        public List<DocumentVersionShortInfo> GetTopProcessedVersionsInfo(int count)
        {
            return documentStatusesAdapter.GetTopProcessedVersionsInfo(count).ToList();
        }

        public OperationResult<Tuple<string, List<StorageItemInfo>>> GetCollaborationSpaces(string cabinetId, int count, string skipToken = null, SortingInfo sortingInfo = null, string operationId = null)
        {
            return Adapter.GetCollaborationSpaces(cabinetId, count, skipToken, sortingInfo, operationId);
        }

        public OperationResult<LocationsTree> GetDocumentLocationsTree(string id)
        {
            return Adapter.GetDocumentLocationsTree(id);
        }

        /// <summary>
        /// Blocks on the current user id, then asks for that user's permission on the container.
        /// </summary>
        public OperationResult<ContainerPermission> GetUserPermission(string containerId, string operationId = null)
        {
            var currentuser = UserAdapter.GetCurrentUserId().Result;
            return Adapter.GetUserPermission(currentuser, containerId, operationId);
        }

        public OperationResult<string> GetDocumentServiceRegion(string documentId)
        {
            return Adapter.GetDocumentServiceRegion(documentId);
        }

        /// <summary>
        /// Read from VisualSettings on each call; nothing is cached here.
        /// </summary>
        public EmailSelectedSaveTypes? GetOutlookQuickSelectionRule()
        {
            return VisualSettings.OutlookDefaultSaveSelectedItemSetting;
        }

        public OperationResult<List<FlexStoreLocationInfo>> GetFlexStoreLocations(string repositoryId, string operationId = null)
        {
            return Adapter.GetFlexStoreLocations(repositoryId, operationId);
        }

        public OperationResult<SecuredLinkModel> GetSecuredLink(string documentId, string password = null, DateTime? expirationDate = null,
            bool? download = null, int? version = null, bool? @lock = null, bool? notifyMe = null)
        {
            return Adapter.GetSecuredLink(documentId, password
                , expirationDate, download, version, @lock, notifyMe);
        }

        /// <summary>
        /// The same host value that the link builders above pass to DocumentLinkHelper.
        /// </summary>
        public string GetHostName()
        {
            return HostSettings.Host;
        }
    }
}
