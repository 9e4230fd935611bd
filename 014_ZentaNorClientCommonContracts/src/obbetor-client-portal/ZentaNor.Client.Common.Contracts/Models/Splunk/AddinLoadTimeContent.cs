namespace ZentaNor.Client.Common.Contracts.Models.Splunk
{
    using System.Runtime.Serialization;

    [DataContract(Name="AddinLoadTime")]
    public class AddinLoadTimeContent
    {
        public string EventLog { get; set; }

        public string Application { get; set; }
    }
}
