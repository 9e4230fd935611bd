/*
 * Recursive container node. Each item carries its ids, name, path and status, plus lists of its
 * ancestors and its subcontainers, both of the same type, so one response can describe a whole
 * branch of the tree.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Client.DTO {

    [DataContract]
    public class NdContainerTreeItem
    {

        [DataMember(Name = "ancestors")]
        public List<NdContainerTreeItem> Ancestors { get; set; }

        [DataMember(Name = "id")]
        public string EnvelopeId { get; set; }

        [DataMember(Name = "documentId")]
        public string Identifier { get; set; }

        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "path")]
        public string Path { get; set; }

        [DataMember(Name = "status")]
        public string Status { get; set; }

        [DataMember(Name = "subContainers")]
        public List<NdContainerTreeItem> SubContainers { get; set; }
    }
}
