/*
 * A validation error tied to one attribute. It adds to NdBaseError the attribute id and whether
 * the value was corrected automatically.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Contracts.Models.V1
{
    [DataContract]
    public class NdValidationError : NdBaseError
    {
        [DataMember(Name = "attributeId")]
        public string AttributeId { get; set; }

        [DataMember(Name = "autoCorrected")]
        public bool AutoCorrected { get; set; }    
    }
}
