/*
 * Identifies a purged document by its id together with a modification number, carried as "docId"
 * and "docModNum".
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Contracts.Models.V1
{
    [DataContract]
    public class NdPurgedDocumentSyncItem
    {
        [DataMember(Name="docId")]
        public string Id { get; set; }

        [DataMember(Name="docModNum")]
        public long DocModNum { get; set; }
    }
}
