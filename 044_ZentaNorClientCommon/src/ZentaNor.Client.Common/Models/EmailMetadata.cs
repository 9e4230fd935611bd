using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using ZentaNor.Rest.Client.DTO;

namespace ZentaNor.Client.Common.Models
{
    /// <summary>
    /// Serialized with short lower-case keys. Null members are omitted, so a mail without cc has no
    /// "cc" key. Recipients are single strings, and each attachment serializes as {"name": ...}.
    /// </summary>
    [DataContract]
    public class EmailMetadata
    {
        // ReSharper disable once InconsistentNaming
        [DataMember(Name = "from", EmitDefaultValue = false)]
        public string From { get; set; }

        // ReSharper disable once InconsistentNaming
        [DataMember(Name = "to", EmitDefaultValue = false)]
        public string ToRecipients { get; set; }

        // ReSharper disable once InconsistentNaming
        [DataMember(Name = "cc", EmitDefaultValue = false)]
        public string CcRecipients { get; set; }

        // ReSharper disable once InconsistentNaming
        [DataMember(Name = "bcc", EmitDefaultValue = false)]
        public string BccRecipients { get; set; }

        // ReSharper disable once InconsistentNaming
        [DataMember(Name = "subject", EmitDefaultValue = false)]
        public string Subject { get; set; }

        // ReSharper disable once InconsistentNaming
        [DataMember(Name = "id", EmitDefaultValue = false)]
        public string EmailId { get; set; }

        // ReSharper disable once InconsistentNaming
        [DataMember(Name = "attachments", EmitDefaultValue = false)]
        public List<AttachmentInfo> Attachments { get; set; }
    }
}
