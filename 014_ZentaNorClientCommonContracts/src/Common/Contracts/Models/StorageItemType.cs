using System;
using System.Collections.Generic;

namespace ZentaNor.Client.Common.Contracts.Models
{
  /// <summary>
  /// Class that used to determine selected container type
  /// </summary>
  [Flags]
  public enum StorageItemType
  {
    Cabinet = 1,

    Folder = 2,

    Filter = 4,

    SavedSearch = 8,

    UserWorkspace = 32, //represents workspace that current user is a memeber of

    UserFolders = 64, //represents folders created by current user

    CabinetWithWorkspaces = 128,

    Workspace = 512,

    CabinetFolders = 1024,

    WorkspaceFolders = 2048,

    File = 4096,

    Document = 8192,

    Email = 16384,

    Unfiled = 32768,

    MyCabinet = 65536,

    CollaborationSpace = 1 << 17,

    Repository = 1 << 18,

    NoAccess = -1,
    ArchivedCabinet = 1 << 19,
    ClmCategory,
    CollaborationSpaceFolder,
    Container,
    DocumentFilter,
    DocumentTypeEmail,
    EmailMessage,
    ExcelDocument,
    FavoriteWorkspaces,
    FileCabinet,
    GenericMessage,
    HtmlDocument,
    LinkedToFolder,
    LocalCabinet,
    LocationDocuments,
    Matter,
    MhtDocument,
    MyProfileDocument,
    MyProfileDocumentUnderDevelopment,
    MyProfileFolder,
    MyProfileSection,
    NdClick,
    OutlookSavedMailMessage,
    PowerPointDocument,
    Project,
    QueryItemContent,
    QuickViewMatter,
    RecentWorkspaces,
    RepositoryRoot,
    Search,
    SharedCabinet,
    SmartItem,
    SubWorkspace,
    Top,
    Topic,
    Transaction,
    Unavailable,
    Unknown,
    WordDocument,
    WorkPage,
    ZentaNorFile
  }

  public static class StorageItemTypeHelper
  {
    private static readonly List<StorageItemType>
      supportedRecentItemTypes = new()
      {
        StorageItemType.Cabinet,
        StorageItemType.CabinetWithWorkspaces,
        StorageItemType.Folder,
        StorageItemType.Workspace,
        StorageItemType.Filter,
        StorageItemType.SavedSearch,
        StorageItemType.CollaborationSpace
      };

    public static readonly List<StorageItemType>
      CabinetStorageItemTypes = new() { StorageItemType.Cabinet, StorageItemType.CabinetWithWorkspaces };

    public static bool IsCabinetDestination(
      this 
        StorageItemType        item,
      bool?                    allowFileInWorkspaces) =>
      item == StorageItemType.Cabinet ||
      item == StorageItemType.CabinetWithWorkspaces ||
      item == StorageItemType.CabinetFolders ||
      (allowFileInWorkspaces.HasValue && 
      !allowFileInWorkspaces.Value &&
        item == StorageItemType.Workspace);

    public static bool IsCabinet(this StorageItemType item) =>
      item == StorageItemType.Cabinet ||
      item == StorageItemType.CabinetWithWorkspaces;

    public static bool CanBeRecentLocation(this StorageItemType item) =>
      supportedRecentItemTypes.Contains(item);
  }
}
