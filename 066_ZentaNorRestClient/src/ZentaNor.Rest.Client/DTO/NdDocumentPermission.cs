/*
 * Holds one principal's access to a document as a set of boolean rights, plus an optional filter
 * flag and a local file name, and compares two entries by value.
 */
using System;
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Client.DTO
{
    [DataContract]
    public class NdDocumentPermission : IEquatable<NdDocumentPermission>
    {
        /// <summary>
        /// EmitDefaultValue false leaves principal and name out of the output when null; the
        /// payload key principal maps to User.
        /// </summary>
        [DataMember(Name = "principal", IsRequired = false, EmitDefaultValue = false)]
        public string User { get; set; }

        [DataMember(Name = "name", IsRequired = false, EmitDefaultValue = false)]
        public string Name { get; set; }

        [DataMember(Name = "cabDefault")]
        public bool CabinetDefault { get; set; }

        [DataMember(Name = "edit")]
        public bool Edit { get; set; }

        [DataMember(Name = "view")]
        public bool View { get; set; }

        [DataMember(Name = "share")]
        public bool Share { get; set; }

        [DataMember(Name = "administer")]
        public bool Administer { get; set; }

        [DataMember(Name = "default")]
        public bool DefaultPermissions { get; set; }

        /// <summary>
        /// The noAccess key maps to None.
        /// </summary>
        [DataMember(Name = "noAccess")]
        public bool None { get; set; }

        /// <summary>
        /// Nullable, so a missing filter stays null and is left out when writing, where a plain
        /// bool would turn absence into false.
        /// </summary>
        [DataMember(Name = "filter", EmitDefaultValue = false)]
        public bool? Filter { get; set; }

        /// <summary>
        /// With no Name given, the member is bound under its own name, EchoLocalFileName.
        /// </summary>
        [DataMember]
        public string EchoLocalFileName { get; set; }

        public bool Equals(NdDocumentPermission other)
        {
            if (other == null)
            {
                return false;
            }
            // Every serialized member takes part. Filter uses lifted comparison, so null equals
            // null but null differs from false.
            return User == other.User
                   && Name == other.Name
                   && CabinetDefault == other.CabinetDefault
                   && Edit == other.Edit
                   && View == other.View
                   && Share == other.Share
                   && Administer == other.Administer
                   && DefaultPermissions == other.DefaultPermissions
                   && None == other.None
                   && Filter == other.Filter
                   && EchoLocalFileName == other.EchoLocalFileName;
        }
    }
}
