/*
 * Splunk event content carrying echo folder details under the serialized member name
 * EchoFolderInfo.
 */
namespace ZentaNor.Client.Common.Contracts.Models.Splunk
{
    using System.Runtime.Serialization;
    using Rest.Contracts.Models.V2;

    [DataContract]
    public class SplunkEchoFilderInfoEventContent : SplunkEventContent
    {
        [DataMember(Name = "EchoFolderInfo")]
        public EchoFolderInfo EchoFolderInfo { get; set; }
    }
}
