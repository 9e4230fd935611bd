/*
 * The response body for a DataTables server-side request, serialized by Newtonsoft.Json under the
 * field names the DataTables client reads.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZentaNor.LDService.Dashboard.DataTables
{
    public class DataTableResultSet
    {
        /// <summary>
        /// Each inner list is one table row of cell strings. The outer list is created once and
        /// filled in place, since it has no setter.
        /// </summary>
        [JsonProperty(PropertyName = "data")]
        public List<List<string>> Data { get; } = new List<List<string>>();

        [JsonProperty(PropertyName = "draw")]
        public int Draw { get; set; }

        [JsonProperty(PropertyName = "recordsFiltered")]
        public long RecordsFiltered { get; set; }

        [JsonProperty(PropertyName = "recordsTotal")]
        public long RecordsTotal { get; set; }

        /// <summary>
        /// IgnoreAndPopulate leaves out the error field while it is null, so it only appears in the
        /// JSON when set.
        /// </summary>
        [JsonProperty(PropertyName = "error", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public string Error { get; set; }
    }
}
