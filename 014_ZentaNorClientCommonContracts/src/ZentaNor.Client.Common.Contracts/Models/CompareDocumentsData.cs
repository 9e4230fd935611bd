/*
 * Data contract for the two sides of a document comparison. For both the original and the revised
 * document it carries the id, the version label and the local file name.
 */
using System.Runtime.Serialization;

namespace ZentaNor.Client.Common.Contracts.Models
{
    [DataContract]
    public class CompareDocumentsData
    {
        [DataMember]
        public string OriginalDocumentId { get; set; }
        [DataMember]
        public string OriginalDocumentVersionLabel { get; set; }
        [DataMember]
        public string OriginalDocumentLocalFileName { get; set; }
        [DataMember]
        public string RevisedDocumentId { get; set; }
        [DataMember]
        public string RevisedDocumentVersionLabel { get; set; }
        [DataMember]
        public string RevisedDocumentLocalFileName { get; set; }
    }
}
