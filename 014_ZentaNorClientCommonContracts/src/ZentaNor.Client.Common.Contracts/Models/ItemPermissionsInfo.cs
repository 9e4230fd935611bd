namespace ZentaNor.Client.Common.Contracts.Models
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using ZentaNor.Rest.Contracts.Models.V1;

    /// <summary>
    /// Contains item permissions info.
    /// </summary>
    [DataContract]
    public class ItemPermissionsInfo
    {
        /// <summary>
        /// Gets or sets a value indicating whether the item is frozen.
        /// </summary>
        [DataMember]
        public bool IsFrozen { get; set; }

        /// <summary>
        /// Gets or sets the list of item permissions.
        /// </summary>
        [DataMember]
        public List<NdDocumentPermission> Permissions { get; set; }
    }
}
