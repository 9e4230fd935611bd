/*
 * Describes a storage item at a specific version, or at its current version when no NdVersion is
 * given. The name always comes from the storage item, while the version number and extension come
 * from the NdVersion when one is present.
 */
using System.Runtime.Serialization;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Common.Interfaces;
using ZentaNor.Rest.Client.DTO;

namespace ZentaNor.Client.Common.Models
{
    [DataContract]
    public class StorageItemVersionInfo : FileNameInfo
    {
        //special case for view versions
        public StorageItemVersionInfo(StorageItemInfo storageItem)
        {
            // Version stays null here, so VersionNumber and Extension fall back to the storage
            // item's own values.
            StorageItem = storageItem;
        }

        public StorageItemVersionInfo(StorageItemInfo storageItem, NdVersion version)
        {
            StorageItem = storageItem;
            Version = version;
        }

        [DataMember]
        public StorageItemInfo StorageItem { get; set; }

        [DataMember]
        public NdVersion Version { get; set; }


        [IgnoreDataMember]
        public override string Name => StorageItem.Name;

        [IgnoreDataMember]
        public int VersionNumber
            => Version.NullCheck(v => v.Number, StorageItem.Version);

        [IgnoreDataMember]
        public override string Extension => Version.NullCheck(v => v.Extension, StorageItem.Extension);

        public override string ToString()
        {
            // A missing file name or id prints as "null"; StorageItem itself must be non-null.
            return
                $"FileName:{FileName ?? "null"} Ver:{VersionNumber} Id:{StorageItem.Id ?? "null"}[{StorageItem.Identifier ?? "null"}]";
        }
    }
}
