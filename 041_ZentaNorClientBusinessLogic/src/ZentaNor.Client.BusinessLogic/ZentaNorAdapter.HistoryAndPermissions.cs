/*
 * Wraps REST calls for document history logging, recent locations, permissions, ACL defaults,
 * previews and container or collaboration-space queries, and maps the responses into client
 * models. The history and recent-location registrations run as background tasks through
 * taskFactoryHelper. Their failures, whether an unsuccessful result or an exception, go to
 * JournalHelper and exceptionLogger and are never passed back to the caller. Most query methods
 * pass one REST call's OperationResult through ContinueWith into a converter field. The ones that
 * take an operationId first turn it into a cancellation token with ObtainCancellationToken.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DecoratorAddin.Attributes;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Interfaces.Converters;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Decorators.Contract;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Rest.Contracts.Models.V2;
using ZentaNor.Rest.V2.Parameters;
using LocalModels = ZentaNor.Client.Common.Contracts.Models;
using RestEnums = ZentaNor.Rest.Contracts.Enums;
using RestHelpers = ZentaNor.Rest.Client.Helpers;
using NdUserInfo = ZentaNor.Rest.Client.DTO.NdUserInfo;
using SearchRequest = ZentaNor.Rest.Contracts.Models.V2.SearchRequest;

namespace ZentaNor.Client.BusinessLogic
{
    public partial class ZentaNorAdapter : IZentaNorAdapter, ICacheControl
    {
        /// <summary>
        /// Records that a document version was opened, on a task started by taskFactoryHelper, so
        /// the caller does not wait for the server. The caller gets the task and can await it, but
        /// a failure never surfaces through it.
        /// </summary>
        public System.Threading.Tasks.Task RegisterDocumentOpenedLogAction(string documentId, string historyAction, int documentVersion)
        {
            return taskFactoryHelper.StartNew(() =>
            {
                try
                {
                    var operationResult = restApiFacade.V1.Document.RegisterDocumentOpenedLogAction(documentId, historyAction, documentVersion);
                    // An unsuccessful status is journaled with the operation result attached, so
                    // the server's reply stays available for diagnosis.
                    if (!operationResult.IsSuccessful)
                    {
                        JournalHelper.AddRecord("Registration of document history action has failed", null, documentId, documentVersion, null, operationResult);
                    }
                }
                catch (Exception e)
                {
                    // Exceptions are journaled without an operation result, because none exists,
                    // and are then logged and swallowed rather than rethrown.
                    JournalHelper.AddRecord("Registration of document history action has failed", null, documentId, documentVersion, null, null);
                    exceptionLogger.Log(e, true, false);
                }
            });
        }
        /// <summary>
        /// Same background pattern as RegisterDocumentOpenedLogAction, for a print action on a
        /// specific document version.
        /// </summary>
        public System.Threading.Tasks.Task RegisterDocumentPrintLogAction(string documentId, string historyAction, int documentVersion)
        {
            return taskFactoryHelper.StartNew(() =>
            {
                try
                {
                    var operationResult = restApiFacade.V1.Document.RegisterDocumentPrintLogAction(documentId, historyAction, documentVersion);
                    if (!operationResult.IsSuccessful)
                    {
                        JournalHelper.AddRecord("Registration of document history action has failed", null, documentId, documentVersion, null, operationResult);
                    }
                }
                catch (Exception e)
                {
                    JournalHelper.AddRecord("Registration of document history action has failed", null, documentId, documentVersion, null, null);
                    exceptionLogger.Log(e, true, false);
                }
            });
        }
        /// <summary>
        /// Same background pattern for a copy action. There is no version argument, so the journal
        /// record passes null for the version.
        /// </summary>
        public System.Threading.Tasks.Task RegisterDocumentCopiedLogAction(string documentId, string historyAction)
        {
            return taskFactoryHelper.StartNew(() =>
            {
                try
                {
                    var operationResult = restApiFacade.V1.Document.RegisterDocumentCopiedLogAction(documentId, historyAction);
                    if (!operationResult.IsSuccessful)
                    {
                        JournalHelper.AddRecord("Registration of document history action has failed", null, documentId, null, null, operationResult);
                    }
                }
                catch (Exception e)
                {
                    JournalHelper.AddRecord("Registration of document history action has failed", null, documentId, null, null, null);
                    exceptionLogger.Log(e, true, false);
                }
            });
        }

        /// <summary>
        /// Same background pattern for a generic history action on the document as a whole, with no
        /// version.
        /// </summary>
        public System.Threading.Tasks.Task RegisterDocumentHistoryAction(string documentId, string historyAction)
        {
            return taskFactoryHelper.StartNew(() =>
            {
                try
                {
                    var operationResult = restApiFacade.V1.Document.RegisterDocumentHistoryAction(documentId, historyAction);
                    if (!operationResult.IsSuccessful)
                    {
                        JournalHelper.AddRecord("Registration of document history action has failed", null, documentId, null, null, operationResult);
                    }
                }
                catch (Exception e)
                {
                    JournalHelper.AddRecord("Registration of document history action has failed", null, documentId, null, null, null);
                    exceptionLogger.Log(e, true, false);
                }
            });
        }

        /// <summary>
        /// Same background pattern for a save action, with no version.
        /// </summary>
        public System.Threading.Tasks.Task RegisterDocumentSavedLogAction(string documentId, string historyAction)
        {
            return taskFactoryHelper.StartNew(() =>
            {
                try
                {
                    var operationResult = restApiFacade.V1.Document.RegisterDocumentSavedLogAction(documentId, historyAction);
                    if (!operationResult.IsSuccessful)
                    {
                        JournalHelper.AddRecord("Registration of document history action has failed", null, documentId, null, null, operationResult);
                    }
                }
                catch (Exception e)
                {
                    JournalHelper.AddRecord("Registration of document history action has failed", null, documentId, null, null, null);
                    exceptionLogger.Log(e, true, false);
                }
            });
        }

        /// <summary>
        /// Registers a recent location for the user, sending only info.StorageItemInfo.Id to the
        /// server.
        /// </summary>
        public System.Threading.Tasks.Task RegisterRecentLocation(string userId, RecentLocationStorageInfo info)
        {
            return taskFactoryHelper.StartNew(() =>
            {
                try
                {
                    // Dereferencing info.StorageItemInfo happens inside the try. A null info or
                    // null StorageItemInfo therefore ends up journaled and logged, not thrown to
                    // the caller.
                    var operationResult = restApiFacade.V1.User.RegisterRecentLocation(userId, info.StorageItemInfo.Id);
                    if (!operationResult.IsSuccessful)
                    {
                        // The journal record carries no document id or version, because this
                        // action is tied to a location, not a document.
                        JournalHelper.AddRecord("Registration of recent location action has failed", null, null, null, null, operationResult);
                    }
                }
                catch (Exception e)
                {
                    JournalHelper.AddRecord("Registration of recent location action has failed", null, null, null, null, null);
                    exceptionLogger.Log(e, true, false);
                }
            });
        }

        /// <summary>
        /// Loads recent locations and flags each one with whether its path should include the
        /// repository name.
        /// </summary>
        public OperationResult<List<RecentLocationStorageInfo>> GetRecentLocations()
        {
            // The repository list is fetched synchronously before the recent-locations call. It is
            // used only to compute the path flag.
            var repos = GetRepositories();

            // The repository is shown when the repository fetch failed or more than one repository
            // exists. For example, one repository gives false, two give true, and a failed fetch
            // gives true, so the path stays unambiguous.
            var showRepositoryInPath = !repos.HasResult || repos.Result.Count > 1;

            return restApiFacade.V2.User.GetRecentLocations(OptionalAttributesHolder.LocationsTree)
                .ContinueWith(response =>
                              {   
                                  // The converter maps the V2 response, requested with the
                                  // locations-tree optional attributes, into client location
                                  // models.
                                  var locations = recentLocationsConverter.Convert(response);

                                  // Every converted location receives the same flag computed
                                  // above.
                                  foreach (var location in locations)
                                  {
                                      location.ShowRepositoryInPath = showRepositoryInPath;
                                  }

                                  return locations;
                              });
        }

        public OperationResult<NdDocumentLocations> GetDocumentLocations(string documentId)
        {
            return restApiFacade.V1.Document.GetDocumentLocations(documentId);
        }

        public OperationResult<NdDocumentPermission[]> GetWorkspacePermissions(string workspaceId)
        {
            return restApiFacade.V1.Workspace.GetWorkspacePermissions(workspaceId);
        }

        public OperationResult<NdDocumentPermission[]> GetFolderPermissions(string folderId)
        {
            return restApiFacade.V1.Folder.GetFolderPermissions(folderId);
        }

        public OperationResult<NdDocumentPermission[]> GetFilterPermissions(string filterId)
        {
            return restApiFacade.V1.Filter.GetFilterPermissions(filterId);
        }
     
        /// <summary>
        /// Gets grant-access request details for a resource, cancellable through the token tied to
        /// operationId.
        /// </summary>
        public OperationResult<GrantAccessRequestInfo> GetGrantAccessRequestInfo(string resourceId, string operationId = null)
        {
            var token = ObtainCancellationToken(operationId);

            // The resource id is URL-encoded before it goes to the V1 document endpoint. The
            // shared overload receives only a delegate that performs the call.
            return GetGrantAccessRequestInfo(() => restApiFacade.V1.Document.GetGrantAccessRequestInfo(RestHelpers.UrlEncodingHelper.GetUrlEncodedString(resourceId), token));
        }

        public OperationResult<GrantAccessRequestInfo> GetWorkspaceGrantAccessRequestInfo(string cabinetId, string parentAttributeValue, string childAttributeValue = null)
        {
            // The workspace variant passes its ids without URL encoding and without a cancellation
            // token.
            return GetGrantAccessRequestInfo(() => restApiFacade.V1.Workspace.GetWorkspaceGrantAccessRequestInfo(cabinetId, parentAttributeValue, childAttributeValue));
        }

        /// <summary>
        /// Unlike the Register…LogAction methods above, this runs synchronously on the caller's
        /// thread, and the caller blocks until the server replies. Failures are journaled and
        /// logged the same way, and are never rethrown.
        /// </summary>
        public void RegisterDocumentEmailCopyAction(string documentId, int? documentVersion, string historyAction)
        {
            try
            {
                // documentVersion may be null. It is forwarded as is to the REST call and to the
                // journal record.
                var operationResult = restApiFacade.V1.Document.RegisterDocumentEmailCopyAction(documentId, documentVersion, historyAction);
                if (!operationResult.IsSuccessful)
                {
                    JournalHelper.AddRecord("Registration of document history action has failed", null, documentId, documentVersion, null,
                        operationResult);
                }
            }
            catch (Exception e)
            {
                JournalHelper.AddRecord("Registration of document history action has failed", null, documentId, documentVersion, null, null);
                exceptionLogger.Log(e, true, false);
            }
        }

        /// <summary>
        /// Synchronous email-link registration. It has no version, so the journal records pass null
        /// for it.
        /// </summary>
        public void RegisterDocumentEmailLinkAction(string documentId, string historyAction)
        {
            try
            {
                var operationResult = restApiFacade.V1.Document.RegisterDocumentEmailLinkAction(documentId, historyAction);
                if (!operationResult.IsSuccessful)
                {
                    JournalHelper.AddRecord("Registration of document history action has failed", null, documentId, null, null, operationResult);
                }
            }
            catch (Exception e)
            {
                JournalHelper.AddRecord("Registration of document history action has failed", null, documentId, null, null, null);
                exceptionLogger.Log(e, true, false);
            }
        }

        /// <summary>
        /// Updates a document's profile attributes and name and returns the refreshed item info.
        /// </summary>
        public OperationResult<LocalModels.StorageItemInfo> SetDocumentInfo(string id, List<LocalModels.ProfileAttribute> profile, string name, 
                                                                            bool? allowClosed = null)
        {
            // The cached document info with versions is invalidated before the update is sent. A
            // later read then refetches it instead of returning the values from before the edit,
            // even if the update itself fails.
            InvalidateDocumentInfoWithVersionsFromCache(id);
            return restApiFacade.V1.Document.UpdateDocumentInfo(id, CreateNdAttributes(profile, false, true), name, allowClosed)
                .ContinueWith(ds => CreateStorageItemInfo(ds));
        }
        /// <summary>
        /// Updates a container's custom attributes and name through the V2 API and converts the
        /// response into NdDocumentInformation.
        /// </summary>
        public OperationResult<NdDocumentInformation> SetContainerInfo(LocalModels.StorageItemInfo itemInfo, List<ProfileAttribute> profile, string name)
        {
            return restApiFacade.V2.Container.SetContainerInfo(itemInfo.Identifier, CreateCustomAttributeString(profile), name, SelectParameter.UpdateContainerInfoAttributes)
                .ContinueWith(result =>
                              {
                                  var docInfo = ndDocumentInformationConverter.Convert(result);

                                  // Only when the local item is a DocumentInfo is DocInfo replaced
                                  // with a stat built from the local item's own fields. For other
                                  // item types, DocInfo keeps whatever the converter produced.
                                  if (itemInfo is DocumentInfo documentInfo)
                                  {
                                      var dstat = CreateNdStat(documentInfo);

                                      docInfo.DocInfo = dstat;
                                  }

                                  return docInfo;
                              });
        }

        /// <summary>
        /// Builds an NdDocumentStat from a client DocumentInfo. Identifier maps to Id and Id maps
        /// to Envelope, so the two identifiers are deliberately crossed.
        /// </summary>
        private NdDocumentStat CreateNdStat(DocumentInfo documentInfo)
        {
            // A missing created, modified or checked-out date becomes default(DateTime), which is
            // DateTime.MinValue. CheckedOutInfo is always allocated, even for a document that is
            // not checked out.
            return new NdDocumentStat
            {
                Id = documentInfo.Identifier,
                Envelope = documentInfo.Id,
                Name = documentInfo.Name,
                Extension = documentInfo.Extension,
                CreatedBy = documentInfo.CreatedBy,
                CreatedDate = documentInfo.CreatedDate ?? default(DateTime),
                ModifiedBy = documentInfo.ModifiedBy,
                ModifiedDate = documentInfo.ModifiedDate ?? default(DateTime),
                Url = documentInfo.Url,
                Size = documentInfo.Size,
                Versions = documentInfo.VersionsCount,
                OfficialVersion = documentInfo.Version,
                VersionLabel = documentInfo.VersionLabel,
                LatestVersionLabel = documentInfo.LatestVersionLabel,
                LatestVersionNumber = documentInfo.LatestVersionNumber,
                Checksum = documentInfo.Checksum,
                ChecksumAlgorithm = documentInfo.ChecksumAlgorithm,
                CheckedOutInfo = new NdCheckedOutInfo { By = documentInfo.CheckedOutBy, Comment = documentInfo.CheckedoutComment, When = documentInfo.CheckedoutDate ?? default(DateTime) }
            };
        }

        /// <summary>
        /// Gets a preview URL for a document version, choosing the backend by apiVersion.
        /// </summary>
        public OperationResult<DocumentPreviewResponse> GetDocumentPreviewUrl(string id, string version, ApiVersion apiVersion, string operationId = null)
        {
            var request     = new DocumentPreviewRequest { DocumentId = id, DocumentVersion = version };
            var token       = ObtainCancellationToken(operationId);

            // V1 uses the V1 document endpoint, and V3 uses the NdThread preview endpoint. Any
            // other value returns a NotSupported status instead of throwing, so the caller must
            // check Status.
            switch (apiVersion)
            {
                case ApiVersion.V1:
                    return restApiFacade.V1.Document.GetPreviewUrl(request, token);
                case ApiVersion.V3:
                    return restApiFacade.NdThread.Document.Preview(request, token);
                default:
                    return new OperationResult<DocumentPreviewResponse> {Status = OperationStatus.NotSupported};
            }
        }

        /// <summary>
        /// Asks for the document's Locations and ParentContainerPath optional attributes, which the
        /// converter turns into the list of containers that hold the document.
        /// </summary>
        public OperationResult<List<DocumentContainer>> GetDocumenContainers(string documentId)
        {
            return restApiFacade.V2.Document.Info(documentId, new List<OptionalAttributes> { OptionalAttributes.Locations, OptionalAttributes.ParentContainerPath })
                .ContinueWith(result => documentContainersConverter.Convert(result));
        }


        /// <summary>
        /// The V2 payload is copied into a List to match the return type.
        /// </summary>
        public OperationResult<List<UserGroup>> GetCabinetUserGroups(string cabinetId)
        {
            return restApiFacade.V2.Cabinet.GetUserGroups(cabinetId)
                .ContinueWith(result => result.ToList());
        }


        public OperationResult<List<UserGroupRights>> GetCabinetDefaultUserGroups(string cabinetId)
        {
            return restApiFacade.V2.Cabinet.GetCabinetDefaultUserGroups(cabinetId)
                .ContinueWith(result => result.ToList());
        }


        public OperationResult<List<NdUserInfo>> GetUserGroupMembers(string userGroupId)
        {
            return restApiFacade.V1.Group.GetGroupMembers(userGroupId)
                .ContinueWith(result => result.ToList());
        }

        /// <summary>
        /// Computes the default ACL a new item would get, depending on the item type.
        /// </summary>
        public OperationResult<ItemPermissionsInfo> GetDefaultACL(string id, StorageItemType itemType,
                                                                  CabinetInfo cabinetInfo,
                                                                  IList<ProfileValue> profileAttributes)
        {
            // The result starts as a successful one built before the switch. Types that skip both
            // calls, Cabinet and Filter, return it unchanged.
            OperationResult<ItemPermissionsInfo> result = OperationResult.Successful<ItemPermissionsInfo>();

            switch (itemType)
            {
                // For a document, the permissions come from V2 document info with its Cabinet and
                // ParentFolder attributes, which the converter turns into ItemPermissionsInfo.
                case StorageItemType.Document:
                    result = restApiFacade.V2.Document.Info(id, new List<OptionalAttributes>
                                                                {
                                                                    OptionalAttributes.Cabinet,
                                                                     OptionalAttributes.ParentFolder
                                                                })
                                         .ContinueWith(response => itemPermissionsInfoConverter.Convert(response));
                    break;
                // Container-like types ask the server for the ACL they would inherit, given the
                // supplied profile attributes. The converter also receives cabinetInfo to complete
                // the result.
                case StorageItemType.Topic:
                case StorageItemType.Matter:
                case StorageItemType.Workspace:
                case StorageItemType.Folder:
                case StorageItemType.Repository:
                    result = restApiFacade.V2.Container.GetInheritedACL(id, profileAttributes)
                                         .ContinueWith(response => containerDefaultACLConverter.Convert(response, cabinetInfo));
                    break;
                case StorageItemType.Cabinet :
                case StorageItemType.Filter :
                    break;
                // Project, Transaction and any type not listed fall through to the default case
                // and throw NotSupportedException.
                case StorageItemType.Project :
                case StorageItemType.Transaction :
            default :
                    throw new NotSupportedException();
            }

            return result;
        }
        /// <summary>
        /// Lists collaboration spaces in one cabinet, one page at a time. The returned tuple holds
        /// the server's skip token first and the converted items second.
        /// </summary>
        public OperationResult<Tuple<string, List<StorageItemInfo>>> GetCollaborationSpaces(
            string cabinetId, int count, string skipToken = null,
            SortingInfo sortingInfo = null, string operationId = null)
        {
            var cancellationToken = ObtainCancellationToken(operationId);

            // The search is limited to the single cabinet and filtered by document type with a
            // fixed query value. count and skipToken control paging: passing the skip token from
            // one call into the next returns the following page.
            var request = new SearchRequest
                          {
                              Cabinets       = new[] { cabinetId },
                              Count          = count,
                              SkipToken      = skipToken,
                              FieldQueries   = new[] { new FieldQuery { Field = QueryField.DocumentType, Query = "ndcs" } },
                              SortBy         = new[]
                                               {
                                                   GetSorting(sortingInfo) ?? new Sorting
                                                                              {
                                                                                  Field     = QueryField.Name,
                                                                                  Direction = SortingDirection.Asc,
                                                                                  Type      = CustomAttributeType.System
                                                                              }
                                               },
                              AttributesToReturn = new List<string>
                                                   {
                                                       OptionalAttributes.MatterSize.ToString()
                                                   }
                          };

            return restApiFacade.V2.Search.ExecuteSearch(request, cancellationToken)
                                .ContinueWith(response => new Tuple<string, List<StorageItemInfo>>(response.SkipToken,
                                                                                                   storageItemConverter.Convert(response).ToList()));
        }

        /// <summary>
        /// Fetches the documents predicted for local caching. They are returned together with the
        /// server's NextSyncDate string, so the caller knows when to sync again.
        /// </summary>
        public OperationResult<Tuple<List<DocumentInfo>, string>> GetPredictedLocalCachingDocuments(string operationId = null)
        {
            var cancellationToken = ObtainCancellationToken(operationId);

            // Each result is converted on its own with documentConverter, and the list keeps the
            // server's order.
            return restApiFacade.V2.Document.Predicted(cancellationToken)
                                .ContinueWith(response => new Tuple<List<DocumentInfo>, string>(response.Results.Select(x => documentConverter.Convert(x)).ToList(), 
                                                                                                response.NextSyncDate));
        }
    }
}
