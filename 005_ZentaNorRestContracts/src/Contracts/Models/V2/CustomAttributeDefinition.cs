/*
 * Describes a custom attribute's definition under a data contract: its id, name, type and length
 * limits, plus flags governing entry, lookups, security, defaults, copying and multiple values.
 */
using System.Runtime.Serialization;
using ZentaNor.Rest.Contracts.Enums.V1;
namespace ZentaNor.Rest.Contracts.Models.V2
{
	[DataContract]
    public class CustomAttributeDefinition
    {
        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public NdAttributeType Type { get; set; }

        [DataMember]
        public int MaxLength { get; set; }

        [DataMember]
        public int PromptIfEmpty { get; set; }

        [DataMember]
        public bool IsRequired { get; set; }

        [DataMember]
        public bool ForceUppercase { get; set; }

        [DataMember]
        public bool AllowPunctuation { get; set; }

        [DataMember]
        public bool UseLookup { get; set; }

        [DataMember]
        public int Linked { get; set; }

        [DataMember]
        public bool Security { get; set; }

        [DataMember]
        public bool HideLookup { get; set; }

        /// <summary>
        /// DefaultFrom is an int read together with DefaultFromBehavior, which takes an
        /// NdDependencyType.
        /// </summary>
        [DataMember]
        public int DefaultFrom { get; set; }

        [DataMember]
        public NdDependencyType DefaultFromBehavior { get; set; }

        /// <summary>
        /// ExtendLength is kept separate from MaxLength.
        /// </summary>
        [DataMember]
        public int ExtendLength { get; set; }

        [DataMember]
        public bool ReadOnly { get; set; }

        [DataMember]
        public bool DefaultToCurrentDate { get; set; }

        [DataMember]
        public bool AllowMultipleValues { get; set; }

        [DataMember]
        public bool DoNotCopy { get; set; }

        [DataMember]
        public bool IsDynamic { get; set; }

        /// <summary>
        /// The only nullable flag here, so an unset value stays distinct from false.
        /// </summary>
        [DataMember]
        public bool? RetainDynamicValue { get; set; }
    }
}
