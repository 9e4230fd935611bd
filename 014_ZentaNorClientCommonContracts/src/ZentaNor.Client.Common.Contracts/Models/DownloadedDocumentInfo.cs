/*
 * Data contract for a downloaded file's name, path, extension and display name, plus email
 * attachment metadata. Its members are public fields, which DataMember serializes just like
 * properties.
 */
using ZentaNor.Rest.Contracts.Models.V1;
using System.Runtime.Serialization;

namespace ZentaNor.Client.Common.Contracts.Models
{
    [DataContract]
    public class DownloadedDocumentInfo
    {
        [DataMember]
        public string FileName;

        [DataMember]
        public string Path;

        [DataMember]
        public string Extension;

        [DataMember]
        public string Name;

        [DataMember]
        public EmailNdAttachmentMetaData EmailNdAttachmentMetaData;
    }
}
