using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using ZentaNor.Rest.Client.DTO;

namespace ZentaNor.Client.Common.Models
{
    
    /// <summary>
    /// Shared destination and profile data for save models. CurrentCabinet is not serialized, so it
    /// is null after deserialization until set again.
    /// </summary>
    [DataContract]
    public abstract class SaveModelBase
    {
        [DataMember]
        public List<ProfileAttribute> ProfileAttributes { get; set; }

        [DataMember]
        public List<NdDocumentPermission> Permissions { get; set; }

        /// <summary>
        /// Cabinet owning the destination; it is kept alongside CabinetInfo and FilingContainerId.
        /// </summary>
        [DataMember]
        public string ParentCabinetId { get; set; }

        [IgnoreDataMember]
        public CabinetMetadata CurrentCabinet { get; set; }

        /// <summary>
        /// The location where the file will be saved
        /// </summary>
        [DataMember]
        [DisplayName("Location")]
        public StorageItemInfo SelectedDirectoryModel { get; set; }

        [DataMember]
        public string FilingContainerId { get; set; }  // Cabinet or folder Id

        /// <summary>
        /// Indicates that the model represent the cabinet route part
        /// </summary>
        [DataMember]
        public bool IsCabinetDestination { get; set; }

        [DataMember]
        public string ParentWorkspaceId { get; set; } //  the container workspace id May be the cab.Id , cab.systemWorkspaceId or folder.Id
                                             
        [DataMember]
        public CabinetInfo CabinetInfo { get; set; }
    }
}
