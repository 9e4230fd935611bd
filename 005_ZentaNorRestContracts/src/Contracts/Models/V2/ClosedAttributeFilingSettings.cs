/*
 * Holds one setting, kept as a string and serialized as JSON key userGroupIsAllowed.
 */
using Newtonsoft.Json;

namespace ZentaNor.Rest.Contracts.Models.V2
{
	public class ClosedAttributeFilingSettings
    {
        [JsonProperty(PropertyName = "userGroupIsAllowed")]
        public string UserGroupIsAllowed { get; set; }
    }
}
