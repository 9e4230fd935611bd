/*
 * Serializable pair of documents to compare, each given by id, optional version and local file
 * name; a null version is written as null rather than dropped.
 */
using System.Runtime.Serialization;
using ZentaNor.Client.Common.Infrastructure;

namespace ZentaNor.Client.Common.Models
{
    [DataContract]
    public class CompareDocumentsData
    {
        [DataMember]
        public string OriginalDocumentId { get; set; }

        [DataMember]
        public int? OriginalDocumentVersion { get; set; }

        [DataMember]
        public string OriginalDocumentLocalFileName { get; set; }

        [DataMember]
        public string RevisedDocumentId { get; set; }

        [DataMember]
        public int? RevisedDocumentVersion { get; set; }

        [DataMember]
        public string RevisedDocumentLocalFileName { get; set; }
    }
}
