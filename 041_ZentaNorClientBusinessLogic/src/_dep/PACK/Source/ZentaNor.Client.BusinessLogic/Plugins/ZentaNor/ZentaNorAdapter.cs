/*
 * Part of the client adapter that serves document, cabinet, folder and permission requests by
 * calling a REST facade split into V1 and V2 endpoint groups. Results come back as OperationResult
 * values, and conversions are chained onto them with ContinueWith. Several methods drop entries
 * through the cache manager before calling the server, so the call that follows reads current data
 * rather than a cached copy. The cabinet loading methods walk the given cabinets in order, stop at
 * the first failed call or once the token is cancelled, and return the last result they got.
 * Methods that take an optional operation id pass it to ObtainCancellationToken and hand the
 * resulting token to the REST call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DecoratorAddin.Attributes;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Interfaces.Converters;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Decorators;
using ZentaNor.Decorators.Caching;
using ZentaNor.Decorators.Contract;
using ZentaNor.Rest.Contracts.Controllers;
using ZentaNor.Rest.Contracts.Enums.V1;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Rest.Contracts.Models.V2;

namespace ZentaNor.Client.BusinessLogic
{
    public partial class ZentaNorAdapter : IZentaNorAdapter, ICacheControl
    {
        public OperationResult<LocationsTree> GetDocumentLocationsTree(string id)
        {
            // Asks for document info with only the locations-tree attributes; ContinueWith hands
            // the returned document to the converter, which builds the tree.
            var apiResult = restApiFacade.V2.Document
                                              .Info(id, OptionalAttributesHolder.LocationsTree);

            return apiResult.ContinueWith(document => locationsTreeConverter.Convert(document));
        }

        public OperationResult LinkDocuments(string documentId, IEnumerable<string> documentsForLinking)
        {
            return restApiFacade.V1.Document.LinkDocuments(documentId, documentsForLinking);
        }

        public OperationResult<NdDocumentInformation> GetWorkspaceInfo(string cabinetId, string parentAttributeValue, string childAttributeValue = null)
        {
            return restApiFacade.V1.Workspace.GetWorkspaceInfo(cabinetId, parentAttributeValue, childAttributeValue);
        }

        public OperationResult<string> GetDocumentServiceRegion(string documentId)
        {
            // Host settings and locations are requested in one Info call, and ObtainServiceRegion
            // derives the region string from the returned document.
            var apiResult = restApiFacade.V2.Document
                                              .Info(documentId, new List<OptionalAttributes>
                                              {
                                                OptionalAttributes.HostSettings,
                                                OptionalAttributes.Locations
                                              });

            return apiResult.ContinueWith(ObtainServiceRegion);
        }

        public OperationResult<SecuredLinkModel> GetSecuredLink(string documentId, string password = null, DateTime? expirationDate = null,
                                                                bool? download = null, int? version = null, bool? @lock = null, bool? notifyMe = null)
        {
            return restApiFacade.V1.Document.GetSecuredLink(documentId, password, expirationDate, download, version, @lock, notifyMe);
        }

        public OperationResult<List<CabinetInfo>> LoadUserCabinets(System.Threading.CancellationToken token)
        {
            // The user info value itself is not used here; only its success and the token decide
            // whether the cabinet list is fetched.
            var getUserInfoResult = restApiFacade.V1.User.GetUserInfo(null);
            // On failure or cancellation the returned result keeps the status of the user info
            // call and carries a null list.
            if (!getUserInfoResult.IsSuccessful || token.IsCancellationRequested)
                return new OperationResult<List<CabinetInfo>>(getUserInfoResult, null);

            return GetUserCabinets();
        }

        public OperationResult LoadCabinetsInfo(List<CabinetInfo> userCabinets, System.Threading.CancellationToken token)
        {
            // Starts as a success, so an empty cabinet list returns success.
            var loadResult = OperationResult.Successful();
            foreach (var cabinet in userCabinets)
            {
                var cabinetId = cabinet.Id;
                // The token is checked before each cabinet's call, so a cancellation returns the
                // result of the last completed call (or the initial success) without a new
                // request.
                if (token.IsCancellationRequested)
                    return loadResult;

                // Only the status of each cabinet info call is kept; each call replaces
                // loadResult, so the result returned after a full run is the last cabinet's.
                loadResult = restApiFacade.V1.Cabinet.GetCabinetInfo(cabinetId);
                if (!loadResult.IsSuccessful || token.IsCancellationRequested)
                    return loadResult;
            }

            return loadResult;
        }

        public OperationResult LoadCabinetsExtendedInfo(List<CabinetInfo> userCabinets, System.Threading.CancellationToken token)
        {
            var loadResult = OperationResult.Successful();
            foreach (var cabinet in userCabinets)
            {
                var cabinetId = cabinet.Id;

                // For each cabinet the calls run in a fixed order: settings, then top-level
                // folders, then favourite workspaces. Cancellation is checked only after each
                // call, so the first call for a cabinet is made even if the token was already
                // cancelled.
                loadResult = restApiFacade.V1.Cabinet.GetCabinetSettings(cabinetId);
                if (!loadResult.IsSuccessful || token.IsCancellationRequested)
                    return loadResult;

                loadResult = restApiFacade.V2.Cabinet.GetCabinetFolders(cabinetId, OptionalAttributesHolder.CabinetTopLevelFolders, true);
                if (!loadResult.IsSuccessful || token.IsCancellationRequested)
                    return loadResult;

                // Favourite workspaces are loaded only when the cabinet has a non-zero workspace
                // attribute and the cache settings enable it. With two cabinets where the second's
                // folder call fails, that failure is returned and the second cabinet's favourites
                // are skipped.
                if (cabinet.WorkspaceAttributeId != 0 && cacheSettings.CacheFavoriteWorkspaces)
                {
                    loadResult = GetFavoriteWorkspaces(cabinetId);
                    if (!loadResult.IsSuccessful || token.IsCancellationRequested)
                        return loadResult;
                }
            }

            return loadResult;
        }

        public void ClearCachedItems()
        {
            // Clears all cached data held by the cache manager, not just one document's entries.
            cacheManager.ClearCacheData();
        }

        /// <summary>
        /// Returns the URL link to open document in the browser.
        /// </summary>
        public string GetDocumentUrl(string documentId)
        {
            // The current host settings name and the document id fill the first and second
            // arguments of the DocumentUrl format string.
            return string.Format(DocumentUrl, hostSettingsProvider.GetCurrentSettings().Name, documentId);
        }

        public OperationResult<StorageItemInfo> CreateAndUploadUnofficialDocumentVersion(string id, int version, string extension, string description,
                                                                                         string sourceFileName, bool sendProgress, bool contentServerSupported)
        {
            // Cached document info with versions is dropped before the upload, so a later read
            // sees the new version.
            InvalidateDocumentInfoWithVersionsFromCache(id);

            // The caller's version number and the file, progress and content-server flags are
            // forwarded; the fixed boolean arguments are passed as they stand, and the returned
            // data is turned into a StorageItemInfo.
            return restApiFacade.V1.Document
                         .CreateAndUploadDocumentVersion(id, extension, description, false,
                                                         true, version, false, sourceFileName, sendProgress, contentServerSupported)
                         .ContinueWith(ds => CreateStorageItemInfo(ds));
        }

        public OperationResult<NdCabinetSettings> GetCabinetSettings(string cabinetId, System.Threading.CancellationToken token = default(System.Threading.CancellationToken))
        {
            return restApiFacade.V1.Cabinet.GetCabinetSettings(cabinetId, token);
        }

        public void CancelOperation(string operationId)
        {
            // Cancellation goes through the current WCF cancellation context, reached via the
            // NullCheck helper.
            WcfCancellationContext.Current.NullCheck(x => x.Cancel(operationId));
        }

        public OperationResult<StorageItemInfo> CreateFolder(string folderName, StorageItemInfo locationInfo, string cabinetId)
        {
            // Without a cabinet id, the cabinet is looked up from the target location; if that
            // lookup has no result, an empty result carrying its status is returned and no folder
            // is created.
            if (cabinetId == null)
            {
                var cabinetInfoResult = GetStorageItemCabinetInfo(locationInfo);
                if (!cabinetInfoResult.HasResult)
                    return OperationResultExtensions.ToEmptyResult<StorageItemInfo>(cabinetInfoResult);
                cabinetId = cabinetInfoResult.Result.Id;
            }

            // A folder created directly in a cabinet gets an empty parent id; otherwise the
            // location's own id is the parent.
            var parentId = StorageItemTypeHelper.IsCabinet(locationInfo.ItemType)
                ? string.Empty
                : locationInfo.Id;

            return restApiFacade.V1.Folder.CreateFolder(folderName, parentId, cabinetId)
                                .ContinueWith(folderInformation =>
                {
                    // Copying the location's profile onto the new folder is best effort: an
                    // exception is logged and the folder is still returned.
                    try
                    {
                        var profileResult = RetrieveLocationProfile(locationInfo);
                        if (profileResult.IsSuccessful && profileResult.Result != null)
                        {
                            restApiFacade.V1.Folder.SetFolderProfile(folderInformation.DocInfo.Id, profileResult.Result);
                        }
                    }
                    catch (Exception e)
                    {
                        exceptionLogger.Log(e, true, false);
                    }

                    var itemInfo = new StorageItemInfo();
                    FillStorageItemInfoFrom(folderInformation.DocInfo, itemInfo);

                    // The cabinet's cached top-level folder list is invalidated only when the
                    // folder was created at cabinet level.
                    if (StorageItemTypeHelper.IsCabinet(locationInfo.ItemType))
                        InvalidateCabinetFolders(cabinetId, locationInfo.HideFoldersNode);

                    // The parent container's cached content is invalidated in every case; the flag
                    // tells whether that container is a sub-workspace.
                    InvalidateContainerContent(locationInfo.Id, locationInfo.ItemType == StorageItemType.SubWorkspace);
                    return itemInfo;
                });
        }

        /// <summary>
        /// Get document isEcho state (true - attachmentLink, false - trueLink).
        /// </summary>
        public bool GetDocumentIsEchoState(string user, string documentId)
        {
            try
            {
                // Reads document info with system-wide metadata and profiles; ToResultOrException
                // turns a failed result into an exception so it reaches the catch below.
                var documentInfoResult = GetDocumentInfoImpl(documentId, false, false, true, default(System.Threading.CancellationToken),
                    new List<OptionalAttributes> { OptionalAttributes.SystemWideMetadata, OptionalAttributes.Profiles });
                return documentInfoResult.ToResultOrException().IsEcho;
            }
            catch (Exception)
            {
                // Any failure is journaled for the user and document and reported as false, the
                // same value as a non-echo document.
                JournalHelper.AddAttachmentRelatedRecord("Attachments IsEcho state retrieving was failed.", user, documentId);
                return false;
            }
        }

        public OperationResult<List<DefaultCabinetTemplate>> GetDefaultTemplate(string cabinetId, string operationId = null)
        {
            // The operation id may be null; whatever token ObtainCancellationToken returns is
            // passed to the REST call.
            var cancellationToken = ObtainCancellationToken(operationId);
            return restApiFacade.V2.User.GetDefaultTemplate(cabinetId, cancellationToken);
        }

        public OperationResult<MembershipModel> GetMembership(string operationId = null)
        {
            var cancellationToken = ObtainCancellationToken(operationId);
            return GetMembershipImpl(cancellationToken);
        }

        public OperationResult Lock(string id, string comment)
        {
            // The expression names the cached Info call for this id with system-wide metadata,
            // lock attributes and the default token; dropping it makes the next lock-state read go
            // to the server after the lock changes.
            cacheManager.InvalidateCacheDataForMethod<OperationResult<DocumentModel>>(
                () => restApiFacade.V2.Document.Info(id, new List<OptionalAttributes>
                                  {
                                    OptionalAttributes.SystemWideMetadata,
                                    OptionalAttributes.LockDocument
                                  }, default(System.Threading.CancellationToken)));

            // The V2 lock result is wrapped in a non-generic OperationResult.
            return new OperationResult(restApiFacade.V2.Document.Lock(id, comment));
        }

        public OperationResult Unlock(string id)
        {
            // Drops the same cached Info entry as Lock, so the unlock is seen by later reads.
            cacheManager.InvalidateCacheDataForMethod<OperationResult<DocumentModel>>(
                () => restApiFacade.V2.Document.Info(id, new List<OptionalAttributes>
                                  {
                                      OptionalAttributes.SystemWideMetadata,
                                      OptionalAttributes.LockDocument
                                  }, default(System.Threading.CancellationToken)));

            return new OperationResult(restApiFacade.V2.Document.Unlock(id));
        }

        public OperationResult<LockInfoModel> GetDocumentLockStatus(string documentId)
        {
            // The cached entry is dropped right before the same Info call, so the lock status
            // always comes from the server.
            cacheManager.InvalidateCacheDataForMethod<OperationResult<DocumentModel>>(
                () => restApiFacade.V2.Document.Info(documentId, OptionalAttributesHolder.ZentaNorAdapterLockDocumentInformation,
                                                     default(System.Threading.CancellationToken)));

            var apiResult = restApiFacade.V2.Document.Info(documentId, OptionalAttributesHolder.ZentaNorAdapterLockDocumentInformation);
            // A missing document result gives a null lock model while the API status is kept.
            return new OperationResult<LockInfoModel>(apiResult, apiResult.Result?.LockDocument);
        }

        public OperationResult<string> GetDocumentCabinetId(string documentId)
        {
            var apiResult = restApiFacade.V2.Document
                                              .Info(documentId, OptionalAttributesHolder.ZentaNorAdapterLocations);
            // Takes the first cabinet listed in the document's locations; the id is null when the
            // result or the cabinet list is empty.
            return new OperationResult<string>(apiResult, apiResult.Result?.Locations.Cabinets.FirstOrDefault()?.Guid);
        }

        public OperationResult<string> GetDocumentRepositoryId(string documentId)
        {
            var apiResult = restApiFacade.V2.Document
                                              .Info(documentId, OptionalAttributesHolder.ZentaNorAdapterLocations);
            // Same lookup as the cabinet id, but takes the first repository's guid.
            return new OperationResult<string>(apiResult, apiResult.Result?.Locations.Repositories.FirstOrDefault()?.Guid);
        }

        public void ClearDocumentInfoCache(string id)
        {
            // Drops only this document's cached info entries, unlike ClearCachedItems.
            InvalidateDocumentInfoFromCache(id);
        }

        public OperationResult<ContainerPermission> GetUserPermission(string userId, string containerId, string operationId = null)
        {
            var cancellationToken = ObtainCancellationToken(operationId);

            // Queries the user's access to the container and keeps the first permission entry
            // returned.
            return restApiFacade.V2.Container.Access(containerId, userId, cancellationToken)
                                .ContinueWith(result => result.First());
        }
    }
}
