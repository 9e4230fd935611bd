/*
 * Splunk event content carrying an ExceptionInfo tree under the serialized member name
 * ExceptionInfo.
 */
namespace ZentaNor.Client.Common.Contracts.Models.Splunk
{
    using System.Runtime.Serialization;
    using Rest.Contracts.Models.V2;

    [DataContract]
    public class SplunkExceptionEventContent : SplunkEventContent
    {
        [DataMember(Name = "ExceptionInfo")]
        public ExceptionInfo ExceptionInfo { get; set; }
    }
}
