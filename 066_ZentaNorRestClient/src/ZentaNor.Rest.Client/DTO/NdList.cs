using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Client.DTO
{
    [DataContract]
    public class NdList
    {
        /// <summary>
        /// A public field, still serialized through DataMember; a zero estimate is left out of the
        /// output.
        /// </summary>
        [DataMember(Name = "countEstimate", EmitDefaultValue = false)]
        public int CountEstimate;

        [DataMember(Name = "standardList")]
        public IEnumerable<NdDocumentStat> Results { get; set; }

        /// <summary>
        /// Left out of the output when null.
        /// </summary>
        [DataMember(Name = "next", EmitDefaultValue = false)]
        public string Next { get; set; }

        /// <summary>
        /// Name of the user or cabinet that has been used to find list of values.
        /// </summary>
        [DataMember(Name = "name", EmitDefaultValue = false)]
        public string Name { get; set; }
    }
}
