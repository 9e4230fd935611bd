/*
 * Turns client requests into calls on the V2 REST facade and maps the responses into application
 * models such as StorageItemInfo, DocumentInfo and SubContainersSearchInfo. Each method gets a
 * cancellation token from its operationId, builds the request parameters, calls restApiFacade and
 * chains a ContinueWith that converts the response. The listing and search methods return the
 * response's skip token together with the converted items, and callers pass that token back to get
 * the next page. The converters, restApiFacade and filterExtensionsHelper are fields shared across
 * the partial class.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Interfaces.Converters;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.Search;

using ZentaNor.Rest.Contracts.Controllers;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Rest.Contracts.Models.V2;

using ZentaNor.Rest.Infrastructure.Enums;
using ZentaNor.Rest.Infrastructure.Helpers.Interfaces;

using ZentaNor.Rest.V2.Parameters;
using SearchRequest = ZentaNor.Rest.Contracts.Models.V2.SearchRequest;


namespace ZentaNor.Client.BusinessLogic
{
    /// <summary>
    /// Wrapper of ZentaNor.Rest to provide interface in terms of application level models.
    /// </summary>
    public partial class ZentaNorAdapter
    {
        /// <summary>
        /// Lists the containers of a collaboration space with the default document-list attributes.
        /// The response's skip token is returned as the first tuple item so the caller can ask for
        /// the next page.
        /// </summary>
        public OperationResult<Tuple<string, List<StorageItemInfo>>> GetCollaborationSpaceContainers(string collaborationSpaceId, string operationId)
        {
            var token = ObtainCancellationToken(operationId);

            return restApiFacade.V2.Container.GetContainerSummaryContainers(
                    collaborationSpaceId,
                    null,
                    SelectParameter.DefaultDocumentListWithLongNameAttributes,
                    token)
                .ContinueWith(response => new Tuple<string, List<StorageItemInfo>>(response.SkipToken, storageItemConverter.Convert(response).ToList()));
        }

        /// <summary>
        /// Loads one page of a container's contents. The extension filter, page size, optional
        /// attributes and sort order are all worked out from the arguments before the single
        /// GetContent call.
        /// </summary>
        public OperationResult<Tuple<string, List<StorageItemInfo>>> GetQueryItemContent(
            string containerId,
            StorageItemType containerType,
            bool foldersOnly,
            string documentTypeFilter,
            bool loadEmailAttributes,
            List<int> profileAttributeIdsToLoad,
            SortingInfo sortingInfo,
            string skipToken,
            string operationId)
        {
            var token = ObtainCancellationToken(operationId);

            // foldersOnly takes priority. Otherwise only a SavedSearch container gets
            // ExcludeDocVersions, so a SavedSearch with foldersOnly=false gets ExcludeDocVersions
            // and any other container type gets None.
            var filterMode = foldersOnly
                ? ExtensionsFilterMode.FoldersOnly
                : (containerType == StorageItemType.SavedSearch ? ExtensionsFilterMode.ExcludeDocVersions : ExtensionsFilterMode.None);
            FilterType filterType;
            // The helper returns the filter string and also sets filterType through the out
            // parameter, which is then passed to GetContent next to the string.
            var extensionsFilterString = filterExtensionsHelper.GetExtensionsFilter(documentTypeFilter, filterMode, out filterType);

            // The page size is 500 only when folders alone are requested for a container that is
            // not QueryItemContent. For example, foldersOnly on a plain folder asks for 500 items,
            // while foldersOnly on QueryItemContent, or any non-folder listing, asks for 20.
            return restApiFacade.V2.Container.GetContent(
                    containerId,
                    foldersOnly && containerType != StorageItemType.QueryItemContent ? 500 : 20,
                    skipToken, //only for query item contents.
                    profileAttributeIdsToLoad,
                    extensionsFilterString,
                    filterType,
                    GetOptionalAttributesForContainerRequest(foldersOnly, loadEmailAttributes), // optionalAttributes, //only when requested.
                    GetSortingField(sortingInfo),
                    GetSortingDirection(sortingInfo),
                    token)
                .ContinueWith(response => new Tuple<string, List<StorageItemInfo>>(response.SkipToken, storageItemConverter.Convert(response).ToList()));
        }

        /// <summary>
        /// Builds a V2 SearchRequest from the criteria and options and runs it either as a
        /// container search or as a global search. Like the listing methods, it returns the skip
        /// token with the converted items.
        /// </summary>
        public OperationResult<Tuple<string, List<StorageItemInfo>>> Search(
            string cabinetId,
            IList<FieldQuery> searchCriteria,
            IEnumerable<string> filterExtensions,
            FilterType filterType,
            bool loadEmailAttributes,
            string skipToken,
            int count,
            List<string> subcontainersForSearch,
            bool searchSubContainers,
            string containerId = null,
            string operationId = null,
            List<string> attributesToReturn = null,
            bool performContainerSearch = false,
            bool searchVersionNames = false,
            bool searchVersionText = false,
            bool loadStandardAttributesOnly = false,
            SortingInfo sortingInfo = null)
        {
            // Membership is awaited synchronously through ToResult. The options come from the
            // first repository whose cabinets include cabinetId. If no repository matches, or
            // membership is null, options stays null.
            var memebership = GetMembership(operationId).ToResult();

            RepositoryOptions? options = memebership?.Repositories?.FirstOrDefault(repo => repo.Cabinets?.Any(cabinet => cabinet.Guid.Equals(cabinetId)) == true)?.Options;
            var token = ObtainCancellationToken(operationId);

            var q = string.Empty;
            SearchFlags searchFlags = SearchFlags.None;

            // A new string list is built in both branches, so the additions below never change
            // SelectParameter.SearchWithLongNameAttributes.
            var extendPropertiesToReturn = loadStandardAttributesOnly
                ? new List<OptionalAttributes> {OptionalAttributes.IncludeStandardFields}.Select(attribute => attribute.ToString()).ToList()
                : SelectParameter.SearchWithLongNameAttributes.Select(attribute => attribute.ToString()).ToList();

            if (loadEmailAttributes)
            {
                extendPropertiesToReturn.Add(OptionalAttributes.ReturnEmailAttributes.ToString());
            }

            // The ReturnCustomAttributes marker is added before the attribute names themselves,
            // and only when at least one name was supplied.
            if (attributesToReturn != null && attributesToReturn.Any())
            {
                extendPropertiesToReturn.Add(OptionalAttributes.ReturnCustomAttributes.ToString());
                extendPropertiesToReturn.AddRange(attributesToReturn);
            }

            // Searching either version names or version text switches the search to include
            // versions, preferring primary ones.
            if (searchVersionNames || searchVersionText)
            {
                searchFlags = SearchFlags.IncludeVersions | SearchFlags.PreferPrimaryVersions;
            }

            if (searchVersionNames)
            {
                // The document-name criterion is taken out of searchCriteria, which is the
                // caller's list, so the caller sees it removed after the call. Its text moves into
                // the free-form q query instead.
                var docNameQuery = searchCriteria.FirstOrDefault(field => field.Field == QueryField.DocumentName);
                if (docNameQuery != null)
                {
                    searchCriteria.Remove(docNameQuery);

                    // If the repository options are unknown, the flag test is false and the plain
                    // versionname field is used.
                    var versionQueryField = options?.HasFlag(RepositoryOptions.PreventNewPrimaryVersion) == true
                        ? QueryField.VersionNameFirstOnly
                        : QueryField.versionname;

                    // The same query text is placed in a document-name clause and a version-name
                    // clause joined by OR, so a hit on either one matches. Both fields are written
                    // as their integer enum values.
                    q = $"(={(int)QueryField.DocumentName}({docNameQuery.Query}) OR ={(int)versionQueryField}({docNameQuery.Query}))";
                }
            }

            // If GetSorting yields null, results are sorted by document name, ascending and as
            // text.
            var sorting = GetSorting(sortingInfo) ?? new Sorting { Field = QueryField.DOCNAME, Direction = SortingDirection.Ascending, Type = CustomAttributeType.Text };

            var searchRequest = new SearchRequest
            {
                ContainerId = containerId ?? string.Empty,
                AddToRecents = true,
                SkipToken = skipToken,
                Count = count,
                SortBy = new[] {sorting},
                AttributesToReturn = extendPropertiesToReturn,
                FieldQueries = searchCriteria,
                Cabinets = new[] {cabinetId},
                Q = q,
                SearchFlags = searchFlags
            };
            // Filter and FilterType are set only for a non-empty extension list, so the filterType
            // argument has no effect when no extensions are given.
            if (filterExtensions != null && filterExtensions.Any())
            {
                searchRequest.Filter = filterExtensions;
                searchRequest.FilterType = filterType;
            }

            if (subcontainersForSearch != null && subcontainersForSearch.Any())
            {
                searchRequest.Subcontainers = subcontainersForSearch;
            }

            searchRequest.SearchSubFolders = searchSubContainers;

            // Both branches send the same request and differ only in which facade endpoint
            // receives it.
            var result = performContainerSearch
                ? restApiFacade.V2.Container.Search(searchRequest, token)
                : restApiFacade.V2.Search.ExecuteSearch(searchRequest, token);
            
            return result.ContinueWith(response => new Tuple<string, List<StorageItemInfo>>(response.SkipToken, storageItemConverter.Convert(response).ToList()));
        }

        /// <summary>
        /// Finds existing msg documents, or eml ones too when includeEML is set, with the given
        /// Internet message ID in one cabinet. Each hit is returned with its profile attributes
        /// resolved through GetMetadata.
        /// </summary>
        public OperationResult<List<DocumentInfo>> SearchDuplicatedEmail(string cabinetId, string messageId, bool includeEML, List<OptionalAttributes> optionalAttributes, string operationId = null)
        {
            var token = ObtainCancellationToken(operationId);

            List<FieldQuery> searchCriteria = new List<FieldQuery>
            {
                new FieldQuery
                {
                    // The message ID is wrapped in braces before it is used as the query value.
                    Field = QueryField.InternetMessageID,
                    Query = "{" + messageId + "}",
                    Not = false
                },
                new FieldQuery
                {
                    Field = QueryField.DocumentFormat,
                    Query = includeEML ? "msg or eml" : "msg",
                    Not = false
                }
            };

            // A single request for up to 500 results with no skip token, so only the first page of
            // duplicates is ever read.
            var searchRequest = new SearchRequest
            {
                AttributesToReturn = optionalAttributes.Select(attribute => attribute.ToString()).ToList(),
                FieldQueries = searchCriteria,
                Q = string.Empty,
                Cabinets = new[] { cabinetId },
                Count = 500
            };

            return restApiFacade.V2.Search.ExecuteSearch(searchRequest, token)
                .ContinueWith(searchResult => {
                    List<DocumentInfo> documents = new List<DocumentInfo>();
                    foreach (DocumentModel searchListViewResponse in searchResult.Results)
                    {
                        // The custom attributes are mapped to NdDocumentAttribute. Ids are shifted
                        // down by 1000, so id 1005 becomes 5. DateValue is parsed from the first
                        // value and stays DateTime.MinValue when there are no values or parsing
                        // fails.
                        var attributes = searchListViewResponse.CustomAttributes
                            ?.Select(attr =>
                            {
                                var result = new DateTime();
                                if (attr.Value?.Any() == true)
                                {
                                    DateTime.TryParse(attr.Value.First(), out result);
                                }
                                NdDocumentAttribute attribute = 
                                        new NdDocumentAttribute {
                                            Id = attr.Id - 1000,
                                            Values = attr.Value?.ToList(),
                                            DateValue = result,
                                            Description = ProfileAttributeValueHelper.JoinMultipleDescriptions(attr.Description),
                                            Descriptions = attr.Description?.ToList(),
                                            Value = ProfileAttributeValueHelper.JoinMultipleValues(attr.Value)
                                        };
                                return attribute;
                            }).ToList();

                        // GetMetadata is called and awaited synchronously for every result, using
                        // the document's first cabinet. This needs Locations.Cabinets to have at
                        // least one entry.
                        var containerAttributes = GetMetadata(searchListViewResponse.Locations.Cabinets.First().Guid, attributes, false, false, token).ToResult();
                        
                        DocumentInfo document = documentConverter.Convert(searchListViewResponse);
                        
                        document.ProfileAttributes = containerAttributes.NullCheck(m => m.ProfileAttributes);

                        documents.Add(document);
                    }
                    return documents;
                });
        }

        /// <summary>
        /// Reports whether the container's folder tree is already processed. If it is not, it also
        /// collects the ids of its sub-containers.
        /// </summary>
        public OperationResult<SubContainersSearchInfo> GetSubContainersSearchInfo(string containerId, string operationId = null)
        {
            var cancellationToken = ObtainCancellationToken(operationId);
            var optionalAttributes = new List<OptionalAttributes> { OptionalAttributes.ReturnContainerInfo };
            return restApiFacade.V2.Container.Info(containerId, optionalAttributes, token: cancellationToken)
                .ContinueWith(containerInfo =>
                {
                    var result = new SubContainersSearchInfo();
                    result.FolderTreeProcessed = containerInfo.Container.FolderTreeProcessed;
                    // For an unprocessed tree, a second request fetches up to 21 sub-containers.
                    // The continuation returns that chained result, so a failure there becomes the
                    // overall result.
                    if (!result.FolderTreeProcessed)
                    {
                        int count = 21; //like in Web
                        var getSubContainersResult =
                            restApiFacade.V2.Container.GetSubContainers(containerId, true, count, string.Empty, cancellationToken)
                                .ContinueWith(
                                    subContainers =>
                                    {
                                        result.SubContainerIds = subContainers.Results.Select(container => container.EnvId).ToList();
                                        return result;
                                    });

                        return getSubContainersResult;
                    }
                    return result.ToOperationResult();
                });
        }


        /// <summary>
        /// Loads document info and can overlay the details of a specific version. When
        /// checkDocumentOrVersionIsDeleted is set, deleted documents are reported as
        /// StorageItemNotFoundException.
        /// </summary>
        public OperationResult<DocumentInfo> GetDocumentInfo(string id, int? version = null,
            bool clearCache = false, string operationId = null, bool getDLPPolicy = false, bool loadLookupValues = true,
            List<OptionalAttributes> optionalAttributes = null, bool isVersionSpecific = true, bool checkDocumentOrVersionIsDeleted = false)
        {
            var token = ObtainCancellationToken(operationId);

            var getDocumentResult = GetDocumentInfoImpl(id, clearCache, getDLPPolicy, loadLookupValues, token, optionalAttributes);
            // The deletion check runs on the raw result first, covering both a
            // DocumentIsDeletedException status and a successful result flagged IsDeleted.
            if (checkDocumentOrVersionIsDeleted)
            {
                if (getDocumentResult.Status == OperationStatus.DocumentIsDeletedException
                    || getDocumentResult.ToResult()?.IsDeleted == true)
                {
                    return new OperationResult<DocumentInfo> { Status = OperationStatus.StorageItemNotFoundException };
                }
            }

            return getDocumentResult.ContinueWith(documentInfo =>
            {
                // This check repeats the deleted test inside the continuation, where the unwrapped
                // documentInfo is known to be available.
                if (checkDocumentOrVersionIsDeleted && documentInfo.IsDeleted)
                {
                    return new OperationResult<DocumentInfo>
                    {
                        Status = OperationStatus.StorageItemNotFoundException,
                        Result = null
                    };
                }

                // The version is overlaid only when a version number is given and
                // isVersionSpecific is true. Otherwise the latest document info is returned
                // unchanged.
                if (isVersionSpecific && version != null)
                {
                    OperationResult<DocumentInfo> result;

                    // Для пустого псевдодокумента не ищем версий.
                    if (documentInfo.LatestVersionNumber == 0)
                    {
                        result = documentInfo.ToOperationResult();
                    }
                    else
                    {
                        // GetVersionInfo is called without the cancellation token. On success, the
                        // requested version number, label and extension are copied onto the same
                        // documentInfo object.
                        result = GetVersionInfo(id, (int)version, clearCache)
                            .ContinueWith(documentVersion =>
                            {
                                documentInfo.Version = version.Value;
                                documentInfo.VersionLabel = documentVersion.VersionLabel;
                                documentInfo.Extension = documentVersion.Extension;
                                return documentInfo;
                            });
                    }
                    return result;
                }
                return documentInfo.ToOperationResult();
            });
        }
    }
}
