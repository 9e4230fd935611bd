using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ZentaNor.Client.Common.Models
{
    /// <summary>
    /// Cabinet and profile attributes describing a directory.
    /// </summary>
    [DataContract]
    public class NdDirectoryMetadata
    {
        /// <summary>
        /// Directory parent cabinet Id
        /// </summary>
        [DataMember]
        public string CabinetId { get; set; }

        /// <summary>
        /// Directory  profile attributes
        /// </summary>
        [DataMember]
        public List<ProfileAttribute> ProfileAttributes { get; set; }
    }
}
