/*
 * A workspace's name and URL, carried under the members "wsName" and "wsUrl".
 */
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Contracts.Models.V1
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
