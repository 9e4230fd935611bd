/*
 * Splunk event content carrying shell deletion failure details under the serialized member name
 * FailureInfo.
 */
using System.Runtime.Serialization;
using ZentaNor.Rest.Contracts.Models.V2;

namespace ZentaNor.Client.Common.Contracts.Models.Splunk
{
    [DataContract]
    public class SplunkShellDeletionFailureEventContent : SplunkEventContent
    {
        [DataMember(Name = "FailureInfo")]
        public ShellDeletionFailure FailureInfo { get; set; }
    }
}
