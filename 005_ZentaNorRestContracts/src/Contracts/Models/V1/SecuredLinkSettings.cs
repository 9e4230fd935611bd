/*
 * Settings for secured links: whether they are enabled, whether download is on by default, whether
 * copying is blocked, and whether a password is required, plus an optional expiry limit.
 */
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Contracts.Models.V1
{
    [DataContract]
    public class SecuredLinkSettings
    {
        [DataMember(Name = "doNotAllowCopying")]
        public bool DoNotAllowCopying { get; set; }

        [DataMember(Name = "downloadEnabledByDefault")]
        public bool DownloadEnabledByDefault { get; set; }

        [DataMember(Name = "enabled")]
        public bool Enabled { get; set; }

        /// <summary>
        /// Nullable, so a missing value stays null rather than becoming zero.
        /// </summary>
        [DataMember(Name = "maximumExpirationDateInDays")]
        public int? MaximumExpirationDateInDays { get; set; }

        [DataMember(Name = "passwordRequired")]
        public bool PasswordRequired { get; set; }
    }
}
