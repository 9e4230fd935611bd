/*
 * Splunk event content carrying document operation details under the serialized member name
 * OperationInfo.
 */
namespace ZentaNor.Client.Common.Contracts.Models.Splunk
{
    using System.Runtime.Serialization;
    using Rest.Contracts.Models.V2;

    [DataContract]
    public class SplunkDocumentOperationEvenContent : SplunkEventContent
    {
        [DataMember(Name = "OperationInfo")]
        public DocumentOperationInfo OperationInfo { get; set; }
    }
}
