/*
 * Data contract for a request to copy one version of a document into a destination cabinet and
 * environment under a new name, with profile attributes for the copy.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ZentaNor.Client.Common.Contracts.Models
{
    /// <summary>
    /// KnownType registers ProfileAttribute with the data contract serializer.
    /// </summary>
    [DataContract]
    [KnownType(typeof(ProfileAttribute))]
    public class CopyDocumentRequestData
    {
        [DataMember]
        public string DocumentId { get; set; }

        [DataMember]
        public int DocumentVersion { get; set; }

        [DataMember]
        public string DestinationCabId { get; set; }

        [DataMember]
        public string DestinationEnvId { get; set; }

        [DataMember]
        public string NewDocumentName { get; set; }

        [DataMember]
        public List<ProfileAttribute> ProfileAttributes { get; set; }
    }
}
