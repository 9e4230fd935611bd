/*
 * Adds the attribute id at fault and whether it was auto-corrected to the base error.
 */
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Client.DTO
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
