/*
 * Points at one version of a stored item. When a Version is given, its number, label and extension
 * are used; otherwise these properties fall back to the parent StorageItem's values. Name always
 * comes from the item.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Rest.Contracts.Models.V1;

namespace ZentaNor.Client.Common.Contracts.Models
{
  [DataContract]
  [KnownType(typeof(DocumentInfo))]
  public class StorageItemVersionInfo : FileNameInfo
  {
    public StorageItemVersionInfo(StorageItemInfo storageItem)
    {
      this.StorageItem = storageItem;
    }

    public StorageItemVersionInfo(StorageItemInfo storageItem, NdVersion version)
    {
      this.StorageItem = storageItem;
      this.Version = version;
    }

    [DataMember]
    public StorageItemInfo StorageItem { get; set; }

    [DataMember]
    public NdVersion Version { get; set; }

    [IgnoreDataMember]
    public override string Name => StorageItem.Name;

    [IgnoreDataMember]
    public int VersionNumber =>  Version.NullCheck(v => v.Number, this.StorageItem.Version);

    [IgnoreDataMember]
    public string VersionLabel => Version.NullCheck(v => v.VersionLabel, this.StorageItem.VersionLabel);

    [IgnoreDataMember]
    public override string Extension => Version.NullCheck(v => v.Extension, this.StorageItem.Extension);

    /// <summary>
    /// With a Version, returns its IsRevoked. Otherwise searches the item's version list for the
    /// first entry whose Number equals VersionNumber, or any Official entry when VersionNumber is
    /// 0. A missing list or no match gives null.
    /// </summary>
    [IgnoreDataMember]
    public bool? DeliveryRevoked => this.Version is { } version
      ? version.IsRevoked
      : this.StorageItem.Versions?.Versions?.FirstOrDefault(version => 
        (this.VersionNumber == 0 && version.Official) || version.Number == VersionNumber)?.DeliveryRevoked;

    public override string ToString()
    {
      return string.Format("FileName:{0} Ver:{1} Id:{2}[{3}]", this.FileName ?? "null", VersionNumber, StorageItem.Id ?? "null", StorageItem.Identifier ?? "null");
    }
  }
}
