/*
 * Splunk event content carrying hardware environment details under the serialized member name
 * UserEnvironmentInfo.
 */
using ZentaNor.Rest.Contracts.Models.V2;
using System.Runtime.Serialization;

namespace ZentaNor.Client.Common.Contracts.Models.Splunk
{
    [DataContract]
    public class SplunkUserEnvironmentInfoEventContent : SplunkEventContent
    {
        [DataMember(Name = "UserEnvironmentInfo")]
        public UserEnvironmentInfo UserEnvironmentInfo { get; set; }
    }
}
