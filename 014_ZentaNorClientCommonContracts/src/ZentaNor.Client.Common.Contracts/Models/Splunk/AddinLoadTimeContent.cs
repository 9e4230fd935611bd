/*
 * Serializes under the contract name AddinLoadTime, carrying an event log string and an
 * application name.
 */
namespace ZentaNor.Client.Common.Contracts.Models.Splunk
{
    using System.Runtime.Serialization;

    [DataContract(Name="AddinLoadTime")]
    public class AddinLoadTimeContent
    {
        [DataMember]
        public string EventLog { get; set; }

        [DataMember]
        public string Application { get; set; }
    }
}
