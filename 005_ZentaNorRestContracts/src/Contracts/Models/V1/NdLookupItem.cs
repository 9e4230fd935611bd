/*
 * Data contract for one lookup row. Key is required and is written even when null. Every other
 * member except DynamicAttributes is omitted when it holds its default value. Hold and Closed are
 * nullable, so an absent value stays null rather than becoming false or a minimum date. Access
 * carries the row's NdLookupAccess permissions.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Contracts.Models.V1
{
    /// <summary>
    /// Serializers use the contract name "LookupItem" in place of the class name.
    /// </summary>
    [DataContract(Name= "LookupItem")]
    public class NdLookupItem
    {
        /// <summary>Record Key</summary>
        [DataMember(Name = "key", EmitDefaultValue = true, IsRequired = true)]
        public string Key { get; set; }

        /// <summary>
        /// Parent Record Key
        /// </summary>
        [DataMember(Name = "parent", EmitDefaultValue = false)]
        public string Parent { get; set; }

        /// <summary>
        /// Record Description
        /// </summary>
        [DataMember(Name = "description", EmitDefaultValue = false)]
        public string Description { get; set; }

        /// <summary>
        /// Parent Record Description
        /// </summary>
        [DataMember(Name = "parentDesc", EmitDefaultValue = false)]
        public string ParentDescription { get; set; }

        /// <summary>
        /// On Hold
        /// </summary>
        [DataMember(Name = "hold", EmitDefaultValue = false)]
        public bool? Hold { get; set; }

        /// <summary>
        /// Closed Date
        /// </summary>
        [DataMember(Name = "closed", EmitDefaultValue = false)]
        public DateTime? Closed { get; set; }

        /// <summary>
        /// Defaulting
        /// </summary>
        [DataMember(Name = "defaulting", EmitDefaultValue = false)]
        public string Defaulting { get; set; }

        /// <summary>
        /// Access
        /// </summary>
        [DataMember(Name = "access", EmitDefaultValue = false)]
        public NdLookupAccess Access { get; set; }

        /// <summary>
        /// User
        /// </summary>
        [DataMember(Name = "user", EmitDefaultValue = false)]
        public string User { get; set; }

        /// <summary>
        /// This member has no EmitDefaultValue setting, unlike the others, so it is written out as
        /// null when unset.
        /// </summary>
        [DataMember(Name = "dynamicAttrs")]
        public List<string> DynamicAttributes { get; set; }
    }
}
