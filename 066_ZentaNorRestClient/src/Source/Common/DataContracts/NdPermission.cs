/*
 * Permission flags granted to one principal: cabinet default, view, edit, share, administer and no
 * access.
 */
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Client.DTO
{

    [DataContract]
    public class NdPermission
    {

        /// <summary>
        /// Required when reading, but with EmitDefaultValue false it is left out of output when
        /// null.
        /// </summary>
        [DataMember(Name = "principal", IsRequired = true, EmitDefaultValue = false)]
        public string Principal { get; set; }

        /// <summary>
        /// Each flag is left out of output when false, so a missing flag reads back as false.
        /// </summary>
        [DataMember(Name = "cabDefault", EmitDefaultValue = false)]
        public bool CabinetDefault { get; set; }

        [DataMember(Name = "view", EmitDefaultValue = false)]
        public bool View { get; set; }

        [DataMember(Name = "edit", EmitDefaultValue = false)]
        public bool Edit { get; set; }

        [DataMember(Name = "share", EmitDefaultValue = false)]
        public bool Share { get; set; }

        [DataMember(Name = "administer", EmitDefaultValue = false)]
        public bool Administer { get; set; }

        [DataMember(Name = "noAccess", EmitDefaultValue = false)]
        public bool NoAccess { get; set; }
    }
}
