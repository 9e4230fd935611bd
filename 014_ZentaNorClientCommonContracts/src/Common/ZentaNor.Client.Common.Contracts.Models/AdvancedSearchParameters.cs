/*
 * Carries the criteria for an advanced document search: container or cabinet scope, document name
 * and id, creator and modifier with their dates, full text, profile attribute values, extension
 * and location filters, and whether version names or text are searched. Nothing has a default, so
 * unset collections stay null.
 */
using System.Collections.Generic;

namespace ZentaNor.Client.Common.Contracts.Models
{
    public class AdvancedSearchParameters
    {
        public string ContainerId { get; set; }

        public bool SearchSubContainers { get; set; }

        public string CabinetId { get; set; }

        public string DocumentName { get; set; }

        public string DocumentId { get; set; }

        public string ModifiedBy { get; set; }

        /// <summary>
        /// Dates are kept as plain strings, and no parsing or format check happens here.
        /// </summary>
        public string ModifiedDate { get; set; }

        public string CreatedBy { get; set; }

        public string CreatedDate { get; set; }

        public string FullTextSearchString { get; set; }

        public Dictionary<int, string> ProfileAttributes { get; set; }

        public List<ValuesFilter> ExtensionsFilters { get; set; }

        /// <summary>
        /// Represents fileCabinet and flexStore container metadata name filters
        /// </summary>
        public List<ValuesFilter> FlexStoreLocationsFilters { get; set; }

        public bool SearchVersionNames { get; set; }

        public bool SearchVersionsText { get; set; }
    }
}
