/*
 * Scopes a search to one container, given by ID and type, with predefined filters keyed by
 * integer.
 */
namespace ZentaNor.Client.Common.Contracts.Models.Search
{
    using System.Collections.Generic;

    public class SearchContext
    {
        public string ContainerId { get; set; }

        public StorageItemType ContainerType { get; set; }

        public IDictionary<int, string> PredefinedFilters { get; set; }
    }
}
