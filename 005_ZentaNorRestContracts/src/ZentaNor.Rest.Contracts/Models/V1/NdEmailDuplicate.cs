/*
 * Names one duplicate email by envelope id and type; NdEmailDuplicationList carries lists of these
 * under the key list.
 */
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Contracts.Models.V1
{
    [DataContract]
    public class NdEmailDuplicate
    {
        /// <summary>
        /// envelope Id.
        /// </summary>
        [DataMember(Name = "envId")]
        public string EnvId { get; set; }

        /// <summary>
        /// document type.
        /// </summary>
        [DataMember(Name = "type")]
        public string Type { get; set; }
    }
}
