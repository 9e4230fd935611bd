/*
 * Sync state for a container: a modification number and the ids of its synchronized documents,
 * under "docModNum" and "docs".
 */
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Contracts.Models.V1
{
    [DataContract]
    public class NdSyncedContainerState
    {
        [DataMember(Name="docModNum")]
        public long DocModNum { get; set; }

        [DataMember(Name="docs")]
        public string[] SynchronizedDocumentsIds { get; set; }
    }
}
