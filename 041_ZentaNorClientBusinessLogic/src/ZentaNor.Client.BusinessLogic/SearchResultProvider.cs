/*
 * Builds a list of field queries from the form's values and passes it, with the extension filter
 * and the paging, column and sorting options, to the adapter's Search; the result comes back
 * unchanged. Blank text values are dropped, so an empty form sends no criteria. Profile attributes
 * map to query fields by an id offset, and each value filter becomes one OR-joined query that can
 * be negated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V2;
using ZentaNor.Rest.Infrastructure.Enums;
using ZentaNor.Rest.Infrastructure.Helpers.Interfaces;
using SearchRequest = ZentaNor.Client.Common.Contracts.Models.SearchRequest;

namespace ZentaNor.Client.BusinessLogic
{
    /// <summary>
    ///     Runs the search of the client's search form: turns its <see cref="SearchRequest" /> into the field queries
    ///     of <see cref="IZentaNorAdapter.Search" />.
    /// </summary>
    public class SearchResultProvider
    {
        /// <summary>
        /// Added to a profile attribute's id before the cast to QueryField; for example, attribute
        /// id 5 becomes field value 1005.
        /// </summary>
        private const int AttributeIdentifierShift = 1000;

        private readonly IZentaNorAdapter zentaNorAdapter;
        private readonly IFilterExtensionsHelper filterExtensionsHelper;

        public SearchResultProvider(IZentaNorAdapter zentaNorAdapter, IFilterExtensionsHelper filterExtensionsHelper)
        {
            this.zentaNorAdapter = zentaNorAdapter;
            this.filterExtensionsHelper = filterExtensionsHelper;
        }

        public OperationResult<Tuple<string, List<StorageItemInfo>>> Search(
            SearchRequest searchRequest, bool foldersOnly, string documentTypeFilter, bool loadEmailAttributes,
            List<int> customColumns, SortingInfo sortingInfo, string skipToken, string operationId)
        {
            var criteria = new List<FieldQuery>();
            AddQuery(criteria, QueryField.DocumentName, searchRequest.Name);
            // GetDocumentIdsString joins the ids into one string; if that string is blank, no
            // DocId query is added.
            AddQuery(criteria, QueryField.DocId, SearchRequest.GetDocumentIdsString(searchRequest.Ids));
            AddQuery(criteria, QueryField.LastModUser, searchRequest.ModifiedBy);
            AddQuery(criteria, QueryField.LastModDate, searchRequest.ModifiedDate);
            AddQuery(criteria, QueryField.Creator, searchRequest.CreatedBy);
            AddQuery(criteria, QueryField.CreateDate, searchRequest.CreatedDate);
            AddQuery(criteria, QueryField.Allparts, searchRequest.FullTextSearch);

            // A null attribute list counts as empty, and attributes with a blank value add
            // nothing.
            foreach (var attribute in searchRequest.ProfileAttributes ?? new List<ProfileAttribute>())
            {
                AddQuery(criteria, (QueryField)(attribute.Id + AttributeIdentifierShift), attribute.Value);
            }

            AddFilters(criteria, QueryField.Extension, searchRequest.ExtensionsFilters);
            AddFilters(criteria, QueryField.FlexStoreLocation, searchRequest.FlexStoreLocationsFilters);

            // The helper returns the extensions and, through filterType, how they apply;
            // foldersOnly selects FoldersOnly mode, otherwise ShowAllData.
            var filterExtensions = filterExtensionsHelper.GetExtensionsFilter(
                documentTypeFilter,
                foldersOnly ? ExtensionsFilterMode.FoldersOnly : ExtensionsFilterMode.ShowAllData,
                out var filterType);

            return zentaNorAdapter.Search(
                searchRequest.CabinetId,
                criteria,
                filterExtensions,
                filterType,
                loadEmailAttributes,
                skipToken,
                (int)searchRequest.PaginationItemsCount,
                searchRequest.SubcontainersForSearch,
                searchRequest.SearchSubFolders,
                searchRequest.ContainerId,
                operationId,
                customColumns?.Select(attributeId => attributeId.ToString()).ToList(),
                searchRequest.PerformContainerSearch,
                searchRequest.SearchVersionNames,
                searchRequest.SearchVersionsText,
                sortingInfo: sortingInfo);
        }

        private static void AddQuery(List<FieldQuery> criteria, QueryField field, string query)
        {
            // Null or whitespace-only text adds no criterion, so unset form fields never reach the
            // server as empty queries.
            if (!string.IsNullOrWhiteSpace(query))
            {
                criteria.Add(new FieldQuery { Field = field, Query = query });
            }
        }

        private static void AddFilters(List<FieldQuery> criteria, QueryField field, IEnumerable<ValuesFilter> filters)
        {
            // A null filter sequence adds nothing, and filters without values are skipped.
            foreach (var filter in filters ?? Enumerable.Empty<ValuesFilter>())
            {
                if (filter.FilterValues?.Any() == true)
                {
                    // Values are joined with " OR ", so pdf and docx give "pdf OR docx";
                    // IsExcludeFilter sets Not, which applies to the whole OR group.
                    criteria.Add(new FieldQuery { Field = field, Query = string.Join(" OR ", filter.FilterValues), Not = filter.IsExcludeFilter });
                }
            }
        }
    }
}
