/*
 * Describes a stored item, either a file or a container, as a data contract with identity,
 * version, checkout, lock, profile and checksum details. Container kinds are tied to pseudo file
 * extensions held in the six nd constants. TranslateItemTypeFromExtension maps an extension to a
 * StorageItemType, and TranslateExtensionFromItemType maps back. IsNdContainerItem tells which
 * types are containers, and ToString builds a one-line description for logs.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Rest.Contracts.Models.V2;

namespace ZentaNor.Client.Common.Contracts.Models
{
  [DataContract]
  public class StorageItemInfo : FileNameInfo
  {
    /// <summary>
    /// These are the only extensions TranslateItemTypeFromExtension recognises. They are written
    /// without a leading dot, so ".ndfld" maps to File.
    /// </summary>
    public const string ND_FOLDER_EXTENSION      = "ndfld";
    public const string ND_CABINET_EXTENSION     = "ndcab";
    public const string ND_FILTER_EXTENSION      = "ndflt";
    public const string ND_WORKSPACE_EXTENSION    = "ndws";
    public const string ND_SAVED_SEARCH_EXTENSION = "ndsq";
    public const string ND_COLLABORATION_SPACE_EXTENSION = "ndcs";

    [DataMember]
    public string Id { get; set; }

    [DataMember]
    public string Identifier { get; set; }

    [DataMember]
    public DateTime? LastModified { get; set; }

    [DataMember]
    public StorageItemType ItemType { get; set; }

    [DataMember]
    public string Url { get; set; }

    [DataMember]
    public int Version { get; set; }

    [DataMember]
    public string VersionLabel { get; set; }

    [DataMember]
    public int VersionsCount { get; set; }

    [DataMember]
    public string CreatedBy { get; set; }

    [DataMember]
    public bool IsCheckedOut { get; set; }

    [DataMember]
    public string CheckedOutBy { get; set; }

    /// <remarks>
    /// Looks like this flag has meaning only in the C# code after initialization (based on current user) or
    /// in WOPI host - if document checked out by current user.
    /// </remarks>
    [DataMember]
    public bool SelfCheckedout { get; set; }

    [DataMember]
    public List<ProfileAttributeShort> ProfileAttributesShort { get; set; }

    [DataMember]
    public VersionsModel Versions { get; set; }

    [DataMember]
    public EmailInformation EmailInformation { get; set; }

    [DataMember]
    public bool IsLocked { get; set; }

    [DataMember]
    public LockInfoModel LockInfo { get; set; }

    [DataMember]
    public bool IsCollaborationSpacesEnabled { get; set; }

    [DataMember]
    public int[] LatestVersionLabel { get; set; }

    [DataMember]
    public int LatestVersionNumber { get; set; }

    [DataMember]
    public bool HideFoldersNode { get; set; }

    [DataMember]
    public string Checksum { get; set; }

    [DataMember]
    public string ChecksumAlgorithm { get; set; }

    /// <summary>
    /// Checks this item's own ItemType with the static overload.
    /// </summary>
    public bool IsNdContainerItem() => IsNdContainerItem(ItemType);

    /// <summary>
    /// True for exactly seven members, matched by equality: Cabinet, CabinetWithWorkspaces, Folder,
    /// Filter, SavedSearch, Workspace and CollaborationSpace. Null gives false. A combined value
    /// such as Cabinet | Folder (3) also gives false, because no single member equals it.
    /// </summary>
    public static bool IsNdContainerItem(StorageItemType? storageItemType) =>
      storageItemType != null
      && (storageItemType == StorageItemType.Cabinet
          || storageItemType == StorageItemType.CabinetWithWorkspaces
          || storageItemType == StorageItemType.Folder
          || storageItemType == StorageItemType.Filter
          || storageItemType == StorageItemType.SavedSearch
          || storageItemType == StorageItemType.Workspace
          || storageItemType == StorageItemType.CollaborationSpace);

    /// <summary>
    /// The extension is lower-cased before matching, so "NDFLD" gives Folder. A null extension
    /// becomes null through the helper's fallback and reaches the default arm, giving File, as does
    /// any unlisted extension.
    /// </summary>
    public static StorageItemType TranslateItemTypeFromExtension(string extension) =>
      IfNotNullExtension.NullCheck(extension, e => e.ToLower(), (string)null) switch
      {
        ND_CABINET_EXTENSION           => StorageItemType.Cabinet,
        ND_FOLDER_EXTENSION            => StorageItemType.Folder,
        ND_SAVED_SEARCH_EXTENSION      => StorageItemType.SavedSearch,
        ND_WORKSPACE_EXTENSION         => StorageItemType.Workspace,
        ND_FILTER_EXTENSION            => StorageItemType.Filter,
        ND_COLLABORATION_SPACE_EXTENSION => StorageItemType.CollaborationSpace,
        _                              => StorageItemType.File
      };

    /// <summary>
    /// Both cabinet types give ndcab, so a round trip through TranslateItemTypeFromExtension turns
    /// CabinetWithWorkspaces into Cabinet. Every member without a case, File included, gives an
    /// empty string.
    /// </summary>
    public static string TranslateExtensionFromItemType(StorageItemType storageItemType)
    {
      switch (storageItemType)
      {
        case StorageItemType.Cabinet:
        case StorageItemType.CabinetWithWorkspaces:
          return ND_CABINET_EXTENSION;
        case StorageItemType.Folder:
          return ND_FOLDER_EXTENSION;
        case StorageItemType.SavedSearch:
          return ND_SAVED_SEARCH_EXTENSION;
        case StorageItemType.Workspace:
          return ND_WORKSPACE_EXTENSION;
        case StorageItemType.Filter:
          return ND_FILTER_EXTENSION;
        case StorageItemType.CollaborationSpace:
          return ND_COLLABORATION_SPACE_EXTENSION;
      }

      return string.Empty;
    }

    /// <summary>
    /// Name and Extension come from the base class. Nullable values are passed through
    /// ToStringOrNull, while Version and the two checkout flags are printed as they are.
    /// </summary>
    public override string ToString()
    {
      return
        $"Name:'{Name.ToStringOrNull()}' Ext:{Extension.ToStringOrNull()} Ver:{this.Version} Id:{this.Identifier.ToStringOrNull()}[{this.Id.ToStringOrNull()}] ItemType:{this.ItemType} LastMod:{this.LastModified.ToStringOrNull()} CreatedBy:{this.CreatedBy.ToStringOrNull()} IsCheckedOut:{this.IsCheckedOut} SelfCheckedout:{this.SelfCheckedout}";
    }
  }
}
