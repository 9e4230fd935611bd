/*
 * Id of a purged document together with a document modification number, read from docId and
 * docModNum.
 */
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Client.DTO {

    [DataContract]
    public class NdPurgedDocumentSyncItem {

        [DataMember(Name = "docId")]
        public string Id { get; set; }

        [DataMember(Name = "docModNum")]
        public long DocModNum { get; set; }
    }

}
