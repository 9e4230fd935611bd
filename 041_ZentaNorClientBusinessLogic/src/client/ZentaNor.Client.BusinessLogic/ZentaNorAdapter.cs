/*
 * Forwards lookup, document, version, attachment, container and workspace operations to the V1 and
 * V2 REST facade, chaining OperationResult.ContinueWith so injected converters turn raw responses
 * into client models. Methods that change a document first invalidate its cached info, so later
 * reads do not return stale entries. Methods that take an operationId turn it into a cancellation
 * token through ObtainCancellationToken. The one method here with real decision logic resolves a
 * cabinet and workspace from directory metadata and builds a slash-separated navigation path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using ZentaNor.Client.BusinessLogic.ProfileAttributes;
using ZentaNor.Client.Common;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Interfaces.Converters;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Decorators.Caching;
using ZentaNor.Decorators.Contract;
using ZentaNor.IoC;
using ZentaNor.Rest.Contracts;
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
        /// <summary>
        /// The caller passes the token directly instead of an operationId; the facade's lookup
        /// result goes through NullCheck with the lookup converter.
        /// </summary>
        public OperationResult<LookupItem> GetLookupItem(string repositoryId, int attributeId, string parentAttributeValue, string value,
            CancellationToken token = default) =>
            restApiFacade.V1.CustomAttributeValues
                .GetLookupItem(repositoryId, attributeId, parentAttributeValue, value, token: token)
                .ContinueWith(lookup => lookup.NullCheck(lookupItemConverter.Convert));

        public OperationResult<List<LookupItem>> GetLookup(
            string repositoryId,
            int attributeId,
            string parentAttributeValue,
            string filter,
            int page,
            int lookupCount,
            NdLookupOrderByType? orderBy = null,
            bool includeClosedItems = false,
            string operationId = null)
        {
            // The operationId is mapped to a cancellation token, so a pending lookup can be
            // cancelled by that id.
            var cancellationToken = ObtainCancellationToken(operationId);

            // A lookupCount of 0 means a page size of 1000; page is 1-based, so page 3 with
            // lookupCount 50 requests offset (3 - 1) * 50 = 100 and 50 items, and page 1 with
            // lookupCount 0 requests offset 0 and 1000 items.
            var listCount = lookupCount == 0 ? 1000 : lookupCount;
            // Each returned item is converted one by one, and the result list keeps the server's
            // order.
            return restApiFacade.V1.CustomAttributeValues
                .GetLookup(repositoryId, attributeId, parentAttributeValue, filter, (page - 1) * listCount, listCount, orderBy,
                    includeClosedItems, cancellationToken, false)
                .ContinueWith(lookUpList => lookUpList.Items.Select(lookupItemConverter.Convert).ToList());
        }

        /// <summary>
        /// Convenience overload that always asks for the first page.
        /// </summary>
        public OperationResult<List<LookupItem>> GetLookup(
            string repositoryId,
            int attributeId,
            string parentAttributeValue,
            string filter,
            int lookupCount,
            NdLookupOrderByType? orderBy = null,
            bool includeClosedItems = false,
            string operationId = null) =>
            GetLookup(repositoryId, attributeId, parentAttributeValue, filter, 1, lookupCount, orderBy, includeClosedItems, operationId);

        public OperationResult DeleteDocument(string id)
        {
            // Cached document info and version data are dropped before the delete call, so no
            // later read is served the deleted document from cache.
            InvalidateDocumentInfoWithVersionsFromCache(id);
            return restApiFacade.V1.Document.DeleteDocument(id);
        }

        public OperationResult DeleteDocumentVersion(string id, int documentVersion)
        {
            InvalidateDocumentInfoWithVersionsFromCache(id);
            // Besides the document-level entries, this clears the cached GetVersionInfo result for
            // this exact document and version number, which the lambda identifies.
            cacheManager.InvalidateCacheDataForMethod<OperationResult<NdVersionInformation>>(
                () => restApiFacade.V1.Document.GetVersionInfo(id, documentVersion, default, true));

            return restApiFacade.V1.Document.DeleteDocumentVersion(id, documentVersion);
        }

        public OperationResult<NdDirectoryMetadata> GetProfileAttributes(string id, StorageItemType storageItemType, bool loadDefaultings = false)
        {
            // Item info is fetched first and split into its owner cabinet and its attributes; for
            // a cabinet the item's own id is used as the cabinet id instead of the owner's.
            return GetItemInfo(id, storageItemType)
                .ContinueWith(information => Tuple.Create(information.NullCheck(i => i.OwnerInfo.Cabinet),
                    information.NullCheck(i => i.Attributes)))
                .ContinueWith(tuple => GetMetadataImpl(
                    storageItemType.IsCabinet()
                        ? id
                        : tuple.Item1,
                    tuple.Item2,
                    loadDefaultings: loadDefaultings));
        }

        public OperationResult<NdDirectoryMetadata> GetEmailProfileAttributes(string id, StorageItemType storageItemType, bool loadDefaultings = false)
        {
            // Same flow as GetProfileAttributes, but with an anonymous pair and the default email
            // profile; a null info yields null cabinet and attributes through the null-conditional
            // access.
            return GetItemInfo(id, storageItemType)
                .ContinueWith(information => new
                {
                    information?.OwnerInfo.Cabinet,
                    information?.Attributes
                })
                .ContinueWith(itemInfo => GetMetadataImpl(
                    storageItemType.IsCabinet()
                        ? id
                        : itemInfo.Cabinet,
                    itemInfo.Attributes,
                    useDefaultEmailProfile: true,
                    loadDefaultings: loadDefaultings));
        }

        public OperationResult<List<NdDocumentPermission>> GetItemPermissions(StorageItemInfo itemInfo)
        {
            // A null itemInfo or a cabinet gets a successful result with no permission list and no
            // request; for other items the list comes from the item info and is null if that info
            // is null.
            return itemInfo is not null && !itemInfo.ItemType.IsCabinet()
                ? GetItemInfo(itemInfo.Id, itemInfo.ItemType).ContinueWith(info => info?.Permissions)
                : OperationResult.Successful<List<NdDocumentPermission>>();
        }

        public OperationResult<NdVersionList> GetVersionsList(string documentId, string operationId = null)
        {
            var cancellationToken = ObtainCancellationToken(operationId);
            // Local static function that supplies the fixed set of optional attributes the version
            // list needs from the V2 document info call.
            static IEnumerable<OptionalAttributes> Arguments() =>
                OptionalAttributesHolder.ZentaNorAdapterGetVersions;

            // The versions converter builds the version list from the full V2 document info
            // response.
            return restApiFacade.V2.Document.Info(documentId, Arguments(), cancellationToken)
                .ContinueWith(document => versionsConverter.Convert(document));
        }

        public OperationResult<NdDocumentStat> UpdateVersionInfo(
            string documentId, int versionNumber, string description, string versionName = null)
        {
            // The cached info for this document version is cleared before the update, so the new
            // description or name is read back from the server.
            InvalidateDocumentVersionInfo(documentId, versionNumber);
            return restApiFacade.V1.Document.UpdateVersionInfo(documentId, versionNumber, description, versionName);
        }

        public OperationResult<DocumentInfo> Promote(string id, int latestVersionNumber,
            List<OptionalAttributes> optionalAttributes = null)
        {
            // Promote and Demote clear the cached version info for the given latest version before
            // changing it.
            InvalidateDocumentVersionInfo(id, latestVersionNumber);
            // The V2 response is converted into the client DocumentInfo model.
            return restApiFacade.V2.Document.Promote(id, latestVersionNumber, optionalAttributes)
                .ContinueWith(response => documentConverter.Convert(response));
        }

        public OperationResult<DocumentInfo> Demote(string id, int latestVersionNumber,
            List<OptionalAttributes> optionalAttributes = null)
        {
            // Same invalidate-then-call order as Promote.
            InvalidateDocumentVersionInfo(id, latestVersionNumber);
            return restApiFacade.V2.Document.Demote(id, latestVersionNumber, optionalAttributes)
                .ContinueWith(response => documentConverter.Convert(response));
        }

        public OperationResult<NdDocumentInformation> GetContainerInfo(string id, string operationId = null) =>
            GetContainerInfoInternal(id, ndDocumentInformationConverter, operationId);

        public OperationResult<StorageItemInfo> GetContainerStorageItemInfo(string id, string operationId = null) =>
            GetContainerInfoInternal(id, storageItemInfoConverter, operationId);

        /// <summary>
        /// Shared body for GetContainerInfo and GetContainerStorageItemInfo; they differ only in
        /// the converter applied to the same V2 container response.
        /// </summary>
        private OperationResult<T> GetContainerInfoInternal<T>(string id, IResponseConverter<T, DocumentModel> converter, string operationId = null)
        {
            var cancellationToken = ObtainCancellationToken(operationId);
            // The select parameter asks for container info that includes long-name attributes.
            return restApiFacade.V2.Container.Info(id, ZentaNor.Rest.V2.Parameters.SelectParameter.ContainerInfoWithLongNameAttributes,
                    token: cancellationToken)
                .ContinueWith(i => converter.Convert(i));
        }

        public OperationResult<List<DocumentAttachment>> GetAttachments(string id, string operationId = null)
        {
            var cancellationToken = ObtainCancellationToken(operationId);
            // Only the DocumentAttachments optional attribute is requested; if the response has no
            // attachment collection, the result holds null rather than an empty list.
            return restApiFacade.V2.Document
                .Info(id, new List<OptionalAttributes> { OptionalAttributes.DocumentAttachments }, cancellationToken)
                .ContinueWith(document => document.DocumentAttachments.Attachments?.ToList());
        }

        /// <summary>
        /// Attachment content is written into the caller's stream; the caller owns and disposes
        /// that stream.
        /// </summary>
        public OperationResult ReadAttachment(string documentId, string attachmentId, System.IO.Stream attachmentStream) =>
            restApiFacade.V1.Document.ReadAttachment(documentId, attachmentId, attachmentStream);

        public OperationResult FileDocument(StorageItemType containerType, string directoryId, string documentId, string operationId = null)
        {
            var cancellationToken = ObtainCancellationToken(operationId);

            // Only folders, document filters and workspaces get a filing request.
            switch (containerType)
            {
                case StorageItemType.Folder:
                    return restApiFacade.V1.Folder
                        .FileDocumentToFolder(directoryId, documentId, cancellationToken);

                case StorageItemType.DocumentFilter:
                    return restApiFacade.V1.Filter
                        .FileDocumentToFilter(directoryId, documentId, cancellationToken);

                case StorageItemType.Workspace:
                    return restApiFacade.V1.Workspace
                        .FileDocumentToWorkspace(directoryId, documentId, cancellationToken);

                default:
                    // Any other container type returns success without contacting the server.
                    return OperationResult.Successful();
            }
        }

        /// <summary>
        /// Returns null when metadata is null, the cabinet cannot be resolved, both workspace
        /// attribute values are null, or the workspace lookup finds nothing.
        /// </summary>
        public string TryBuildWorkspaceNavigationPath(NdDirectoryMetadata metadata)
        {
            string path = null;
            if (metadata is not null)
            {
                // Cabinet info is resolved synchronously from the metadata's cabinet id; a null
                // result leaves the path null.
                var cabinetInfo = GetCabinetInfoImpl(metadata.CabinetId).ToResult();
                if (cabinetInfo is not null)
                {
                    (string typeFolder, string value) =
                        GetWorkspaceAttributesValues(metadata, cabinetInfo);

                    // Only a value and no type folder: the path stops at the cabinet, for example
                    // "repositoryId/cabinetId"; Path.AltDirectorySeparatorChar is '/'.
                    if (typeFolder is null && value is not null)
                    {
                        path = string.Join(Path.AltDirectorySeparatorChar.ToString(),
                            new List<string>
                            {
                                cabinetInfo.RepositoryId,
                                cabinetInfo.Id
                            });
                    }
                    else if (typeFolder is not null)
                    {
                        // With a type folder, the workspace is looked up by cabinet, type folder
                        // and value.
                        NdDocumentInformation workSpaceInfo = restApiFacade.V1.Workspace
                            .GetWorkspaceInfo(metadata.CabinetId, typeFolder, value)
                            .ToResult();

                        if (workSpaceInfo is not null)
                        {
                            // The workspace envelope id is matched against the cabinet's favorite
                            // workspaces; a null favorites result counts as not favorite.
                            if (GetFavoriteWorkspaces(metadata.CabinetId).ToResult()?.Any(i => i.Id == workSpaceInfo.DocInfo.Envelope) == true)
                            {
                                // Favorite workspaces are reached through the favorites node:
                                // repositoryId/cabinetId/FavoriteWorkspacesItemId/envelope.
                                path = string.Join(Path.AltDirectorySeparatorChar.ToString(),
                                    new List<string>
                                    {
                                        cabinetInfo.RepositoryId,
                                        cabinetInfo.Id,
                                        FavoriteWorkspacesItemId,
                                        workSpaceInfo.DocInfo.Envelope
                                    });
                            }
                            else
                            {
                                // A non-favorite workspace is added to the recent list before the
                                // path through the recent-workspaces node is built.
                                AddWorkspaceToRecent(metadata.CabinetId, workSpaceInfo.DocInfo.Envelope);
                                path = string.Join(Path.AltDirectorySeparatorChar.ToString(),
                                    new List<string>
                                    {
                                        cabinetInfo.RepositoryId,
                                        cabinetInfo.Id,
                                        RecentWorkspacesItemId,
                                        workSpaceInfo.DocInfo.Envelope
                                    });
                            }
                        }
                    }
                }
            }

            return path;
        }

        public OperationResult<StorageItemInfo> CreateDocumentCopy(CopyDocumentRequestData copyDocumentRequestData, string userName)
        {
            try
            {
                // Building the request sits inside the try, so a failure there is logged like a
                // failure of the REST calls.
                CopyDocumentRequest request = BuildCopyDocumentRequest(copyDocumentRequestData, userName);

                // After the copy succeeds, the new document id from the copy response is used to
                // fetch its V2 info with the DocumentCopy attribute set, and that info is
                // converted into a StorageItemInfo.
                return restApiFacade.V2.Document.CreateDocumentCopy(copyDocumentRequestData.DocumentId, request)
                    .ContinueWith(result => restApiFacade.V2.Document.Info(result.DocId, OptionalAttributesHolder.DocumentCopy)
                        .ContinueWith(document => storageItemInfoConverter.Convert(document)));
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown; the caller receives an empty result.
                exceptionLogger.Log(ex);
                return new OperationResult().ToEmptyResult<StorageItemInfo>();
            }
        }

        public OperationResult<StorageItemInfo> RenameDocument(string id, string newDocumentName)
        {
            // Cached document info and versions are cleared before the rename, so later reads show
            // the new name.
            InvalidateDocumentInfoWithVersionsFromCache(id);
            // The V1 rename response is turned into a StorageItemInfo by CreateStorageItemInfo.
            return restApiFacade.V1.Document.RenameDocument(id, newDocumentName)
                .ContinueWith(ds => CreateStorageItemInfo(ds));
        }

        /// <summary>
        /// A direct pass-through to the V2 facade; attachmentType is optional and defaults to null.
        /// </summary>
        public OperationResult<DocumentAttachment> UpdateDocumentAttachment(string documentId, string attachmentName, string attachmentExtension,
            string attachmentDescription, string sourceFileName, string attachmentType = null) =>
            restApiFacade.V2.Document.UpdateDocumentAttachment(documentId, attachmentName, attachmentExtension,
                attachmentDescription,
                sourceFileName, attachmentType);
    }
}
