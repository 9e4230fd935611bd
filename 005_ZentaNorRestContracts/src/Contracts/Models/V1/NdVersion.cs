/*
 * Describes one version of a document: creation and modification stamps, number, name, label,
 * extension, and status flags such as locked, official, revoked and latest. NdVersionInformation
 * extends it.
 */
using System;
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Contracts.Models.V1
{
    [DataContract]
    public class NdVersion
    {
        /// <summary>
        /// Non-nullable, so when the member is absent it deserializes as DateTime.MinValue; the
        /// same holds for Modified.
        /// </summary>
        [DataMember(Name = "created")]
        public DateTime Created { get; set; }

        [DataMember(Name = "createdBy")]
        public string CreatedBy { get; set; }

        [DataMember(Name = "description")]
        public string Description { get; set; }

        [DataMember(Name = "extension")]
        public string Extension { get; set; }

        [DataMember(Name = "locked")]
        public bool IsLocked { get; set; }

        [DataMember(Name = "modified")]
        public DateTime Modified { get; set; }

        [DataMember(Name = "modifiedBy")]
        public string ModifiedBy { get; set; }

        [DataMember(Name = "number")]
        public int Number { get; set; }

        [DataMember(Name = "verName")]
        public string VersionName { get; set; }

        [DataMember(Name = "versionLabel")]
        public string VersionLabel { get; set; }

        [DataMember(Name = "official")]
        public bool IsOfficial { get; set; }

        [DataMember(Name = "revoked")]
        public bool IsRevoked { get; set; }

        /// <summary>
        /// With no explicit name, this member travels under the property name FlexStoreId.
        /// </summary>
        [DataMember]
        public string FlexStoreId { get; set; }

        [DataMember(Name = "isLatest")]
        public bool IsLatest { get; set; }

        /// <summary>
        /// The wire name is capitalised, unlike most members here, so it must match exactly.
        /// </summary>
        [DataMember(Name = "MipPolicyName")]
        public string MipPolicyName { get; set; }
    }
}
