/*
 * Serializable pairing of one location with the list of document errors for it.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ZentaNor.Client.Common.Models
{
    [DataContract]
    public class UploadErrorModel
    {
        [DataMember]
        public LocationModel LocationModel { get; set; }

        [DataMember]
        public List<DocumentError> DocumentErrors { get; set; }
    }
}
