/*
 * Flattens a parent lookup record and one child into a single contract. Each parent member has a
 * "p"-prefixed wire name, and its child counterpart has the same name with a "c" prefix. Both keys
 * are required and are always written; every other member is left out when null. Access blocks
 * reuse NdLookupAccess. The defaulting members travel as "pDfaulting" and "cDfaulting", so any
 * client must use exactly that spelling.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Contracts.Models.V1
{
    /// <summary>
    /// Serialized under the contract name "ParentChildLookupItem". Unlike NdLookupItem, it has no
    /// dynamic attribute list. Its hold and closed members are nullable on both sides, so an absent
    /// value stays null rather than becoming false or a default date.
    /// </summary>
    [DataContract(Name = "ParentChildLookupItem")]
    public class NdParentChildLookupItem
    {
        /// <summary>Record Key</summary>
        [DataMember(Name = "pKey", EmitDefaultValue = true, IsRequired = true)]
        public string ParentKey { get; set; }

        /// <summary>
        /// Record Description
        /// </summary>
        [DataMember(Name = "pDescription", EmitDefaultValue = false)]
        public string ParentDescription { get; set; }

        /// <summary>
        /// On Hold
        /// </summary>
        [DataMember(Name = "pHold", EmitDefaultValue = false)]
        public bool? ParentHold { get; set; }

        /// <summary>
        /// Closed Date
        /// </summary>
        [DataMember(Name = "pClosed", EmitDefaultValue = false)]
        public DateTime? ParentClosed { get; set; }

        /// <summary>
        /// Parent Access
        /// </summary>
        [DataMember(Name = "pAccess", EmitDefaultValue = false)]
        public NdLookupAccess ParentAccess { get; set; }

        /// <summary>
        /// Defaulting
        /// </summary>
        [DataMember(Name = "pDfaulting", EmitDefaultValue = false)]
        public string ParentDefaulting { get; set; }

        /// <summary>
        /// User
        /// </summary>
        [DataMember(Name = "pUser", EmitDefaultValue = false)]
        public string ParentUser { get; set; }

        /// <summary>Record Key</summary>
        [DataMember(Name = "cKey", EmitDefaultValue = true, IsRequired = true)]
        public string ChildKey { get; set; }

        /// <summary>
        /// Record Description
        /// </summary>
        [DataMember(Name = "cDescription", EmitDefaultValue = false)]
        public string ChildDescription { get; set; }

        /// <summary>
        /// On Hold
        /// </summary>
        [DataMember(Name = "cHold", EmitDefaultValue = false)]
        public bool? ChildHold { get; set; }

        /// <summary>
        /// Closed Date
        /// </summary>
        [DataMember(Name = "cClosed", EmitDefaultValue = false)]
        public DateTime? ChildClosed { get; set; }

        /// <summary>
        /// Parent Access
        /// </summary>
        [DataMember(Name = "cAccess", EmitDefaultValue = false)]
        public NdLookupAccess ChildAccess { get; set; }

        /// <summary>
        /// Defaulting
        /// </summary>
        [DataMember(Name = "cDfaulting", EmitDefaultValue = false)]
        public string ChildDefaulting { get; set; }

        /// <summary>
        /// User
        /// </summary>
        [DataMember(Name = "cUser", EmitDefaultValue = false)]
        public string ChildUser { get; set; }
    }
}
