namespace ZentaNor.Client.Common.Contracts.Models
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Contains Journal Settings Value.
    /// </summary>
    [DataContract]
    public class JournalSettingValue
    {
        /// <summary>
        /// Gets or sets Name.
        /// </summary>
        [DataMember(Name = "name")]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets OriginalValue.
        /// </summary>
        [DataMember(Name = "originalValue")]
        public string OriginalValue { get; set; }

        /// <summary>
        /// Gets or sets AppliedValue.
        /// </summary>
        [DataMember(Name = "appliedValue")]
        public string AppliedValue { get; set; }
    }
}
