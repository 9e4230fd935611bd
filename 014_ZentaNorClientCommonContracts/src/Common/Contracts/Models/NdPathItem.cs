/*
 * Describes one step of a storage path by name, item type and id. It is built either from a
 * storage item or from a cabinet, or left empty for serialization.
 */
using ZentaNor.Client.Common.Contracts.Models;
using System.Runtime.Serialization;

namespace ZentaNor.Client.Common.Contracts.Models
{
    [DataContract]
    public class NdPathItem
    {
        public NdPathItem()
        {
        }

        /// <summary>
        /// The argument's members are read directly, so it must not be null.
        /// IsCollaborationSpacesEnabled stays false on this path.
        /// </summary>
        public NdPathItem(StorageItemInfo storageItemInfo)
        {
            Name = storageItemInfo.Name;
            Type = storageItemInfo.ItemType;
            Id = storageItemInfo.Id;
        }

        public NdPathItem(CabinetInfo cabinetInfo)
        {
            Name = cabinetInfo.Name;
            Id = cabinetInfo.Id;
            IsCollaborationSpacesEnabled = cabinetInfo.IsCollaborationSpacesEnabled;
            // A WorkspaceAttributeId of zero or below marks a plain Cabinet. Any positive id, for
            // example 5, makes the item a Workspace.
            Type = cabinetInfo.WorkspaceAttributeId <= 0 ? StorageItemType.Cabinet : StorageItemType.Workspace;
        }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public StorageItemType Type { get; set; }

        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public bool IsCollaborationSpacesEnabled { get; set; }
    }
}
