/*
 * Serializable rules for a profile attribute: type, length limit, required flag, punctuation,
 * lookup and workspace settings. The ProfileAttribute validators and the HasHold extension read
 * these fields.
 */
using ZentaNor.Rest.Client.Enums;
using NdAttributeType = ZentaNor.Rest.Contracts.Enums.V1.NdAttributeType;
using System;
using System.Runtime.Serialization;

namespace ZentaNor.Client.Common.Models
{
    [DataContract]
    public class ProfileAttributeDefinition
    {
        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// Type is a view over TypeValue: the getter casts TypeValue and the setter stores the
        /// integer, so the two serialized members always agree. An integer with no matching enum
        /// member is kept as it is.
        /// </summary>
        [DataMember]
        public NdAttributeType Type
        {
            get => (NdAttributeType)TypeValue;
            set => TypeValue = (int)value;
        }

        [DataMember]
        public int TypeValue { get; set; }

        [DataMember]
        public int MaxLength { get; set; }

        [DataMember]
        public bool IsRequired { get; set; }

        [DataMember]
        public bool ForceUppercase { get; set; }

        [DataMember]
        public bool AllowPunctuation { get; set; }

        [DataMember]
        public bool UseLookup { get; set; }

        [DataMember]
        public int LinkedId { get; set; }

        [DataMember]
        public int DefaultSourceId { get; set; }

        [DataMember]
        public int PadToLength { get; set; }

        [DataMember]
        public string RepositoryId { get; set; }

        [DataMember]
        public bool IsWorkspaceAttribute { get; set; }
    }
}
