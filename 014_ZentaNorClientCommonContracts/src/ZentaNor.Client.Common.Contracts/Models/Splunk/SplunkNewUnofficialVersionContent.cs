/*
 * Splunk event content carrying new unofficial version details under the serialized member name
 * NewUnofficialVersionInfo.
 */
using System.Runtime.Serialization;
using ZentaNor.Rest.Contracts.Models.V2;

namespace ZentaNor.Client.Common.Contracts.Models.Splunk
{
    [DataContract]
    public class SplunkNewUnofficialVersionContent : SplunkEventContent
    {
        [DataMember(Name = "NewUnofficialVersionInfo")]
        public NewUnofficialVersion NewUnofficialVersionInfo { get; set; }
    }
}
