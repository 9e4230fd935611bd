/*
 * Describes a custom attribute as exchanged through data-contract serialization: its id, name,
 * one-character type code, length and input rules, lookup behaviour and defaulting. The raw code
 * is stored in TypeChar because that is the serialized form. AttributeType converts it to the
 * contract enum on every read and is itself never serialized.
 */
using System;
using System.Runtime.Serialization;
using ZentaNor.Rest.Client.Enums;
using NdAttributeType = ZentaNor.Rest.Contracts.Enums.V1.NdAttributeType;
using NdDependencyType = ZentaNor.Rest.Contracts.Enums.V1.NdDependencyType;

namespace ZentaNor.Rest.Client.DTO
{
    [DataContract]
    public class NdCustomAttrInfo
    {
        [DataMember(Name = "id")]
        public int Id { get; set; }

        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "type")]
        public char TypeChar { get; set; }

        [DataMember(Name = "maxLen")]
        public int MaxLength { get; set; }

        [DataMember(Name = "promptIfEmpty")]
        public bool PromptIfEmpty { get; set; }

        [DataMember(Name = "forceUppercase")]
        public bool ForceUppercase { get; set; }

        [DataMember(Name = "allowPunc")]
        public bool AllowPunctuation { get; set; }

        [DataMember(Name = "useLookup")]
        public bool UseLookup { get; set; }

        /// <summary>
        /// With EmitDefaultValue off, a zero here is left out of the output instead of being
        /// written as 0, and the same holds for DefaultSource and PadToLength.
        /// </summary>
        [DataMember(Name = "linked", EmitDefaultValue = false)]
        public int Linked { get; set; }

        [DataMember(Name = "isMVP")]
        public bool AllowMultipleValues { get; set; }

        [DataMember(Name = "baseSecurity")]
        public bool BaseSecurity { get; set; }

        [DataMember(Name = "hideLookup")]
        public bool HideLookup { get; set; }

        [DataMember(Name = "defaultSource", EmitDefaultValue = false)]
        public int DefaultSource { get; set; }

        [DataMember(Name = "padToLen", EmitDefaultValue = false)]
        public int PadToLength { get; set; }

        /// <summary>
        /// Left out of the output when it holds the enum's default value.
        /// </summary>
        [DataMember(Name = "defaultFromBehavior", EmitDefaultValue = false)]
        public NdDependencyType DependencyType { get; set; }

        [IgnoreDataMember]
        public NdAttributeType AttributeType
        {
            get
            {
                // 'D' maps to Date, 'T' to Text, 'N' to Numeric and 'C' to Note. Matching is
                // case-sensitive, so 'd' is not accepted. Any other character throws
                // NotSupportedException, including '\0' from an object whose TypeChar was never
                // set.
                switch (TypeChar)
                {
                    case 'D':
                        return NdAttributeType.Date;
                    case 'T':
                        return NdAttributeType.Text;
                    case 'N':
                        return NdAttributeType.Numeric;
                    case 'C':
                        return NdAttributeType.Note;
                    default:
                        throw new NotSupportedException();
                }
            }
        }
    }
}
