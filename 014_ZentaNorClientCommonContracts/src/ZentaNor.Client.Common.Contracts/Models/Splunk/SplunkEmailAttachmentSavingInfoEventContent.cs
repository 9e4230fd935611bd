/*
 * Splunk event content whose payload is an AttachMatchEventContent from the email attach-match
 * models, serialized as AttachMatchEventData.
 */
namespace ZentaNor.Client.Common.Contracts.Models.Splunk
{
    using System.Runtime.Serialization;
    using Rest.Contracts.Models.V2;
    using EmailManagement.AttachMatch.SplunkModels;

    [DataContract]
    public class SplunkEmailAttachmentSavingInfoEventContent : SplunkEventContent
    {
        [DataMember(Name = "AttachMatchEventData")]
        public AttachMatchEventContent AttachMatchEventData { get; set; }
    }
}
