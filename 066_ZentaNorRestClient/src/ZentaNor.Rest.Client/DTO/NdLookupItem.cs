/*
 * Carries one lookup entry under the contract name LookupItem: a key plus optional parent,
 * descriptions, hold and closed state, defaulting, access and user.
 */
using System;
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Client.DTO
{
    [DataContract(Name = "LookupItem")]
    public class NdLookupItem
    {
        /// <summary>
        /// Key is the only member marked required, so reading data without "key" fails. It is also
        /// written even when null, while the other members here are left out when they hold their
        /// default.
        /// </summary>
        [DataMember(Name = "key", IsRequired = true, EmitDefaultValue = true)]
        public string Key { get; set; }

        [DataMember(Name = "parent", EmitDefaultValue = false)]
        public string Parent { get; set; }

        [DataMember(Name = "description", EmitDefaultValue = false)]
        public string Description { get; set; }

        [DataMember(Name = "parentDesc", EmitDefaultValue = false)]
        public string ParentDescription { get; set; }

        /// <summary>
        /// Nullable, so "not given" stays distinct from false; a null is not written.
        /// </summary>
        [DataMember(Name = "hold", EmitDefaultValue = false)]
        public bool? Hold { get; set; }

        [DataMember(Name = "closed", EmitDefaultValue = false)]
        public DateTime? Closed { get; set; }

        [DataMember(Name = "defaulting", EmitDefaultValue = false)]
        public string Defaulting { get; set; }

        /// <summary>
        /// Left out of the output when it holds its type's default value.
        /// </summary>
        [DataMember(Name = "access", EmitDefaultValue = false)]
        public NdLookupAccess Access { get; set; }

        [DataMember(Name = "user", EmitDefaultValue = false)]
        public string User { get; set; }
    }
}
