/*
 * Splunk event content whose add-in load time payload serializes under the member name
 * AddinLoadTime.
 */
namespace ZentaNor.Client.Common.Contracts.Models.Splunk
{
    using System.Runtime.Serialization;
    using Rest.Contracts.Models.V2;

    [DataContract]
    public class SplunkAddinLoadTimeContent : SplunkEventContent
    {
        [DataMember(Name = "AddinLoadTime")]
        public AddinLoadTimeContent AddinLoadTime { get; set; }
    }
}
