/*
 * Splunk event content carrying one time benchmark record under the serialized member name
 * TimeBenchmark.
 */
namespace ZentaNor.Client.Common.Contracts.Models.Splunk
{
    using System.Runtime.Serialization;
    using Rest.Contracts.Models.V2;

    [DataContract]
    public class SplunkTimeBenchmarkContent : SplunkEventContent
    {
        [DataMember(Name = "TimeBenchmark")]
        public TimeBenchmarkContent TimeBenchmark { get; set; }
    }
}
