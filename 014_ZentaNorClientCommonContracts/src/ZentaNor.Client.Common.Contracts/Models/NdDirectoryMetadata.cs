namespace ZentaNor.Client.Common.Contracts.Models
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    /// <summary>
    /// Contains information needed for Directory Creation.
    /// </summary>
    [DataContract]
    public class NdDirectoryMetadata
    {
        /// <summary>
        /// Gets or sets CabinetId.
        /// </summary>
        [DataMember]
        public string CabinetId { get; set; }

        /// <summary>
        /// Gets or sets custom profile attributes values 
        /// needed for containers saving/editing.
        /// </summary>
        [DataMember]
        public List<ProfileAttribute> ProfileAttributes { get; set; }
    }
}
