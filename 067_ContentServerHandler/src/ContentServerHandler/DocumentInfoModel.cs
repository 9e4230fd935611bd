/*
 * Data-contract shapes for two server replies: a document status holding ContentServerSupported,
 * and a reply holding newVer, with every member marked optional.
 */
using System.Runtime.Serialization;

namespace ZentaNor.Rest.ContentServerHandler
{
    internal class DocumentInfoModel
    {
        [DataMember(Name = "Status", IsRequired = false)]
        public StatusAttributes Status { get; set; }
    }
    internal class StatusAttributes
    {
        [DataMember(Name = "ContentServerSupported", IsRequired = false)]
        public bool ContentServerSupported { get; set; }
    }
    internal class NdServerResponseModel
    {
        [DataMember(Name = "newVer", IsRequired = false)]
        public string NewVer { get; set; }
    }
}
