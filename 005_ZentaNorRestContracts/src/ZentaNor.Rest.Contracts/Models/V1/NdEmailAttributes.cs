/*
 * Email fields of a document: subject, sender, to and cc recipients and message id, each a single
 * string, plus the attachment list. NdDocumentInformation carries it under the email key.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Contracts.Models.V1
{
    [DataContract]
    public class NdEmailAttributes
    {
        [DataMember(Name = "subject")]
        public string Subject { get; set; }

        [DataMember(Name = "from")]
        public string From { get; set; }

        [DataMember(Name = "to")]
        public string To { get; set; }

        [DataMember(Name = "cc")]
        public string Cc { get; set; }

        [DataMember(Name = "id")]
        public string Id { get; set; }

        [DataMember(Name = "attachments")]
        public List<NdEmailAttachment> Attachments { get; set; }
    }
}
