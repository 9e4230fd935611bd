/*
 * Workspace name and URL, read from wsName and wsUrl; one entry of a document's workspace list.
 */
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Client.DTO
{
    [DataContract]
    public class NdWorkspaceLocation
    {
        [DataMember(Name = "wsName")]
        public string Name { get; set; }

        [DataMember(Name = "wsUrl")]
        public string Url { get; set; }
    }
}
