/*
 * Page of standard document results with the service's next link and count estimate;
 * NdContentItemsListWithAttributes copies its fields from this type.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Contracts.Models.V1
{
    [DataContract]
    public class NdList
    {
        [DataMember(Name = "standardList")]
        public IEnumerable<NdDocumentStat> Results { get; set; }

        [DataMember(Name = "next", EmitDefaultValue = false)]
        public string Next { get; set; }

        /// <summary>
        /// EmitDefaultValue false omits a zero estimate, and a null next or name, on output.
        /// </summary>
        [DataMember(Name = "countEstimate", EmitDefaultValue = false)]
        public int CountEstimate { get; set; }

        // not actually a part of the API - used only by the SASYNC
        [DataMember(Name = "name", EmitDefaultValue = false)]
        public string Name { get; set; }
    }
}
