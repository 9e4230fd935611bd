/*
 * Serializable result of obtaining a document: a local file name, an optional warning, the
 * checked-out user's info, the document and an attachment file path.
 */
using System.Runtime.Serialization;

namespace ZentaNor.Client.Common.Models
{
    [DataContract]
    public class ObtainDocumentResult
    {
        [DataMember]
        public string LocalFileName { get; set; }

        [DataMember]
        public ObtainDocumentWarning Warning { get; set; }

        [DataMember]
        public UserInfo CheckedoutUserInfo { get; set; }

        [DataMember]
        public DocumentInfo Document { get; set; }

        [DataMember]
        public string AttachmentFilePath { get; set; }
    }
}
