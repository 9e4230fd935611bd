/*
 * Holds an attachment's id, name, description, extension and type as strings for data contract
 * serialization.
 */
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Client.DTO
{
    [DataContract]
    public class NdAttachment
    {
        [DataMember(Name = "id")]
        public string Id { get; set; }
        [DataMember(Name = "name")]
        public string Name { get; set; }
        [DataMember(Name = "description")]
        public string Description { get; set; }
        [DataMember(Name = "extension")]
        public string Extension { get; set; }
        /// <summary>
        /// The payload key type maps to AttachmentType rather than to a property named Type.
        /// </summary>
        [DataMember(Name = "type")]
        public string AttachmentType { get; set; }
    }
}
