/*
 * Serializable attachment name, written under the key "name"; EmitDefaultValue false leaves it out
 * of the output when null.
 */
using System.Runtime.Serialization;

namespace ZentaNor.Client.Common.Models
{
    [DataContract]

    public class AttachmentInfo
    {
        public AttachmentInfo(string attachmentName)
        {
            AttachmentName = attachmentName;
        }
        // ReSharper disable once InconsistentNaming
        [DataMember(Name = "name", EmitDefaultValue=false)]
        public string AttachmentName { get; set; }

    }
}
