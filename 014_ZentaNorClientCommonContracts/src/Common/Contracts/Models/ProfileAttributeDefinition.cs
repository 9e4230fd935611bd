/*
 * Data contract holding the rules for one profile attribute: its type, dependency, length, lookup,
 * required and prompt settings, plus workspace and import flags. The class only stores these
 * values. ProfileAttribute reads several of them to decide which validations run and how its value
 * is converted.
 */
using ZentaNor.Client.Common.Contracts.Enums;
using NdDependencyType = ZentaNor.Rest.Contracts.Enums.V1.NdDependencyType;
using NdAttributeType = ZentaNor.Rest.Contracts.Enums.V1.NdAttributeType;

using System.Runtime.Serialization;

namespace ZentaNor.Client.Common.Contracts.Models
{
    [DataContract]
    public class ProfileAttributeDefinition
    {
        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// A Child dependency makes ProfileAttribute skip all of its validation and its required
        /// check.
        /// </summary>
        [DataMember]
        public NdDependencyType DependencyType { get; set; }

        /// <summary>
        /// Type is a view over TypeValue. Both are data members backed by one int, so setting Type
        /// to Date stores Date's integer in TypeValue. An int with no matching enum member is cast
        /// without a check.
        /// </summary>
        [DataMember]
        public NdAttributeType Type
        {
            get => (NdAttributeType)TypeValue;
            set => TypeValue = (int)value;
        }

        [DataMember]
        public int TypeValue { get; set; }

        /// <summary>
        /// A value of zero leaves only the 80000-character cap in ProfileAttribute's length check.
        /// </summary>
        [DataMember]
        public int MaxLength { get; set; }

        [DataMember]
        public bool PromptIfEmpty { get; set; }

        [DataMember]
        public bool IsRequired { get; set; }

        [DataMember]
        public bool ForceUppercase { get; set; }

        [DataMember]
        public bool AllowPunctuation { get; set; }

        /// <summary>
        /// When set, ProfileAttribute skips the punctuation, numeric and per-attribute length
        /// checks. Lookup matching takes their place, but only when IsLookupVisible is also set.
        /// </summary>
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

        [DataMember]
        public bool IsWorkspaceOrganizedAttribute { get; set; }

        [DataMember]
        public int MaxLookupSize { get; set; }

        /// <summary>
        /// Together with UseLookup, this makes ProfileAttribute split Value into several values,
        /// both for lookup matching and for the REST attribute.
        /// </summary>
        [DataMember]
        public bool AllowMultipleValues { get; set; }

        [DataMember]
        public bool IsDynamic { get; set; }

        [DataMember]
        public bool RetainDynamicValue { get; set; }

        [DataMember]
        public bool DoNotCopyContent { get; set; }

        [DataMember]
        public bool IsReadOnly { get; set; }

        [DataMember]
        public bool IsLookupVisible { get; set; }

        [DataMember]
        public bool DefaultToCurrentDate { get; set; }

        [DataMember]
        public bool IsImportSourcePathAttribute { get; set; }
    }
}
