/*
 * Serializes an attachment name as the data contract member "name". EmitDefaultValue false drops
 * that member when the name is null.
 */
using System.Runtime.Serialization;

namespace ZentaNor.Client.Common.Contracts.Models
{
    [DataContract]
    public class AttachmentInfo
    {
        public AttachmentInfo(string attachmentName)
        {
            AttachmentName = attachmentName;
        }

        [DataMember(Name = "name", EmitDefaultValue = false)]
        public string AttachmentName { get; set; }
    }
}
