using System;
using System.Collections.Generic;

namespace ZentaNor.Client.Common.Contracts.Models
{
  /// <summary>
  /// Class that used to determine selected container type
  /// </summary>
  [Flags]
  public enum StorageItemType : long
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
    ArchivedCabinet = 1L << 19,
    ClmCategory = 1L << 20,
    CollaborationSpaceFolder = 1L << 21,
    Container = 1L << 22,
    DocumentFilter = 1L << 23,
    DocumentTypeEmail = 1L << 24,
    EmailMessage = 1L << 25,
    ExcelDocument = 1L << 26,
    FavoriteWorkspaces = 1L << 27,
    FileCabinet = 1L << 28,
    GenericMessage = 1L << 29,
    HtmlDocument = 1L << 30,
    LinkedToFolder = 1L << 31,
    LocalCabinet = 1L << 32,
    LocationDocuments = 1L << 33,
    Matter = 1L << 34,
    MhtDocument = 1L << 35,
    MyProfileDocument = 1L << 36,
    MyProfileDocumentUnderDevelopment = 1L << 37,
    MyProfileFolder = 1L << 38,
    MyProfileSection = 1L << 39,
    NdClick = 1L << 40,
    OutlookSavedMailMessage = 1L << 41,
    PowerPointDocument = 1L << 42,
    Project = 1L << 43,
    QueryItemContent = 1L << 44,
    QuickViewMatter = 1L << 45,
    RecentWorkspaces = 1L << 46,
    RepositoryRoot = 1L << 47,
    Search = 1L << 48,
    SharedCabinet = 1L << 49,
    SmartItem = 1L << 50,
    SubWorkspace = 1L << 51,
    Top = 1L << 52,
    Topic = 1L << 53,
    Transaction = 1L << 54,
    Unavailable = 1L << 55,
    Unknown = 1L << 56,
    WordDocument = 1L << 57,
    WorkPage = 1L << 58,
    ZentaNorFile = 1L << 59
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
