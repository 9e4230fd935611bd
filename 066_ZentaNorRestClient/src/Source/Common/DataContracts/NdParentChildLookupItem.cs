/*
 * One row of a two-level lookup. It carries the same set of fields for the parent and for the
 * child: key, description, hold flag, closed date, access settings, a defaulting string and a
 * user. JSON names take a p or c prefix to tell the two sides apart.
 */
using System;
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Client.DTO {

    [DataContract(Name = "ParentChildLookupItem")]
    public class NdParentChildLookupItem
    {

        /// <summary>
        /// Both keys are required and always emitted, even when null. Every other member, parent or
        /// child, is nullable or a reference type and is left out of output when null.
        /// </summary>
        [DataMember(Name = "pKey", IsRequired = true, EmitDefaultValue = true)]
        public string ParentKey { get; set; }

        [DataMember(Name = "pDescription", EmitDefaultValue = false)]
        public string ParentDescription { get; set; }

        [DataMember(Name = "pHold", EmitDefaultValue = false)]
        public bool? ParentHold { get; set; }

        [DataMember(Name = "pClosed", EmitDefaultValue = false)]
        public DateTime? ParentClosed { get; set; }

        [DataMember(Name = "pAccess", EmitDefaultValue = false)]
        public NdLookupAccess ParentAccess { get; set; }

        /// <summary>
        /// The wire names are spelled pDfaulting and cDfaulting and must be kept exactly as
        /// written.
        /// </summary>
        [DataMember(Name = "pDfaulting", EmitDefaultValue = false)]
        public string ParentDefaulting { get; set; }

        [DataMember(Name = "pUser", EmitDefaultValue = false)]
        public string ParentUser { get; set; }

        [DataMember(Name = "cKey", IsRequired = true, EmitDefaultValue = true)]
        public string ChildKey { get; set; }

        [DataMember(Name = "cDescription", EmitDefaultValue = false)]
        public string ChildDescription { get; set; }

        [DataMember(Name = "cHold", EmitDefaultValue = false)]
        public bool? ChildHold { get; set; }

        [DataMember(Name = "cClosed", EmitDefaultValue = false)]
        public DateTime? ChildClosed { get; set; }

        [DataMember(Name = "cAccess", EmitDefaultValue = false)]
        public NdLookupAccess ChildAccess { get; set; }

        [DataMember(Name = "cDfaulting", EmitDefaultValue = false)]
        public string ChildDefaulting { get; set; }

        [DataMember(Name = "cUser", EmitDefaultValue = false)]
        public string ChildUser { get; set; }
    }
}
