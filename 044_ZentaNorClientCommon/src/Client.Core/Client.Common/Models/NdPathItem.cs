/*
 * Serializable name, id and item type for one step of a storage path, built from either a storage
 * item or a cabinet.
 */
using System.Runtime.Serialization;
using ZentaNor.Rest.Client.DTO;

namespace ZentaNor.Client.Common.Models
{
    [DataContract]
    public class NdPathItem
    {
        public NdPathItem()
        {
        }

        public NdPathItem(StorageItemInfo storageItemInfo)
        {
            Name = storageItemInfo.Name;
            Type = storageItemInfo.ItemType;
            Id = storageItemInfo.Id;
        }

        public NdPathItem(NdCabinetInfo cabinetInfo)
        {
            Name = cabinetInfo.Name;
            Id = cabinetInfo.Id;
            // A WorkspaceAttributeID above zero marks a cabinet with workspaces; zero or negative
            // gives a plain Cabinet.
            Type = cabinetInfo.WorkspaceAttributeID > 0
                ? StorageItemType.CabinetWithWorkspaces
                : StorageItemType.Cabinet;
        }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public StorageItemType Type { get; set; }

        [DataMember]
        public string Id { get; set; }
    }
}
