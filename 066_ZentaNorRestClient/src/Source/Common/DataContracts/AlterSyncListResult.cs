/*
 * Data contract with three arrays of document id strings, serialized under the names added,
 * removed and invalid.
 */
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Client.DTO {

    [DataContract]
    public class AlterSyncListResult {

        [DataMember(Name = "added")]
        public string[] AddedDocumentsIds { get; set; }

        [DataMember(Name = "removed")] 
        public string[] RemovedDocumentsIds { get; set; }

        [DataMember(Name = "invalid")]
        public string[] InvalidDocumentsIds { get; set; }
    }
}
