/*
 * Serializable page of content items with paging fields. It is either built empty for a
 * deserializer to fill, or built from an NdList by copying its name, next link and count estimate
 * and wrapping each standard result. In the second case, custom attributes stay null.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Contracts.Models.V1
{
    [DataContract]
    public class NdContentItemsListWithAttributes
    {
        public NdContentItemsListWithAttributes()
        { }

        public NdContentItemsListWithAttributes(NdList ndList)
        {
            Name = ndList.Name;
            Next = ndList.Next;
            CountEstimate = ndList.CountEstimate;
            // Select is deferred, so the wrappers are created each time the sequence is
            // enumerated, not once here. A null Results gives a null list rather than an empty
            // one.
            NdContentItemWithAttributes = ndList.Results?.Select(ndDocumentStat => new NdContentItemWithAttributes
            {
                StandardAttributes = ndDocumentStat
            });
        }

        [DataMember(Name = "customList")]
        public IEnumerable<NdContentItemWithAttributes> NdContentItemWithAttributes { get; set; }

        [DataMember(Name = "name", EmitDefaultValue = false)]
        public string Name { get; set; }

        [DataMember(Name = "next", EmitDefaultValue = false)]
        public string Next { get; set; }

        /// <summary>
        /// With EmitDefaultValue false, an estimate of 0 and a null name or next are left out of
        /// the output.
        /// </summary>
        [DataMember(Name = "countEstimate", EmitDefaultValue = false)]
        public int CountEstimate { get; set; }
    }
}
