using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Contracts.Models.V1
{
    /// <summary>
    /// Note: This object is used in the setprofile apis.
    /// </summary>
    [DataContract]
    public class NdEmailDuplicationList
    {
        /// <summary>
        /// Maps the JSON key "list" to Items, and each entry carries an envelope id and a type.
        /// </summary>
        [DataMember(Name = "list")]
        public IEnumerable<NdEmailDuplicate> Items { get; set; }
    }
}
