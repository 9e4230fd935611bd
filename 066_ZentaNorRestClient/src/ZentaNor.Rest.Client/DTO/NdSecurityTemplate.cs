/*
 * Names a security template and its permissions, using the contracts NdDocumentPermission model,
 * not this namespace's class of that name.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Client.DTO
{
    [DataContract]
    public class NdSecurityTemplate
    {
        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "permissions")]
        public IEnumerable<ZentaNor.Rest.Contracts.Models.V1.NdDocumentPermission> Permissions { get; set; }
    }
}
