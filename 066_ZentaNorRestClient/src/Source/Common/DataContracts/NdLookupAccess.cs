/*
 * Access settings of a lookup item: two flags and a list of per-principal permissions, serialized
 * under the contract name LookupItemAccess.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Client.DTO {

    [DataContract(Name = "LookupItemAccess")]
    public class NdLookupAccess {

        /// <summary>
        /// With EmitDefaultValue false, each flag is left out of output when false.
        /// </summary>
        [DataMember(Name = "filtered_permissions", IsRequired = false, EmitDefaultValue = false)]
        public bool FilteredPermissions { get; set; }

        [DataMember(Name = "force_permissions", IsRequired = false, EmitDefaultValue = false)]
        public bool ForcePermissions { get; set; }

        [DataMember(Name = "permissions")]
        public List<NdPermission> Permissions { get; set; }
    }
}
