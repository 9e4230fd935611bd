/*
 * Sync state of a container: a document modification number and the ids of its synchronized
 * documents.
 */
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Client.DTO {

    [DataContract]
    public class NdSyncedContainerState {

        [DataMember(Name = "docModNum")]
        public long DocModNum { get; set; }

        [DataMember(Name = "docs")]
        public string[] SynchronizedDocumentsIds { get; set; }
    }
}
