/*
 * Data contract for a link to a document version. It holds the ids, version number and label,
 * name, extension, the link and download link, and the secured-link settings.
 */
using System.Runtime.Serialization;

namespace ZentaNor.Client.Common.Contracts.Models
{
    [DataContract]
    [KnownType(typeof(SecuredDocumentLinkInfo))]
    public class DocumentLinkInfo
    {
        /// <summary>
        /// SecuredLinkInfo starts as an empty object, so callers can set its fields without a null
        /// check even when IsSecuredLink is false.
        /// </summary>
        public DocumentLinkInfo()
        {
            SecuredLinkInfo = new SecuredDocumentLinkInfo();
        }

        [DataMember]
        public string DocumentCabinetId { get; set; }
        [DataMember]
        public string Id { get; set; }
        [DataMember]
        public string Identifier { get; set; }
        /// <summary>
        /// The version is nullable, so a link can carry no version number.
        /// </summary>
        [DataMember]
        public int? Version { get; set; }
        [DataMember]
        public string VersionLabel { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string Extension { get; set; }
        [DataMember]
        public string Link { get; set; }
        [DataMember]
        public string DownloadLink { get; set; }
        [DataMember]
        public bool ForceDocumentLink { get; set; }
        [DataMember]
        public bool IsSecuredLink { get; set; }
        [DataMember]
        public SecuredDocumentLinkInfo SecuredLinkInfo { get; set; } 
    }
}
