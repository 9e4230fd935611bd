/*
 * Lists the kinds of items and containers a location can have, and StorageItemTypeHelper adds
 * extension methods that classify them. Although the enum is marked Flags, only the positive
 * members are single bits. The negative members are consecutive codes from -1 to -76, and each of
 * them sets many bits at once. The helpers compare members by equality or by list membership,
 * never by bit tests.
 */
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
    /// <summary>
    /// Positive members are distinct powers of two; the values 16 and 256 are not used.
    /// </summary>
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

    /// <summary>
    /// Negative codes begin here and, from Service (-2) on, continue without gaps down to -76; -1
    /// has every bit set.
    /// </summary>
    NoAccess = -1,

    FavoriteWorkspace = 1 << 19,

    RecentWorkspace = 1 << 20,

    AllRecentWorkspaces = 1 << 21,

    Search = 1 << 22,

    AllRecentItems = 1 << 23,

    Favorites = 1 << 24,

    Library = 1 << 25,

    CollaborationSpaces = 1 << 26,

    TimeBasedCabinet = 1 << 27,

    SourceContent = 1 << 28,

    FoldersList = 1 << 29,

    MicrosoftExchange = 1 << 30,

    Service = -2,

    ExchangeFolder = -3,

    CollaborativeWorkspace = -4,

    Profile = -5,

    VirtualCabinet = -6,

    VirtualFolder = -7,

    VirtualWorkspace = -8,

    FastFolder = -9,

    SmartFolder = -10,

    WorkspacesFolder = -11,

    RecentWorkspaces = -12,

    FavoriteList = -13,

    AttributesContainer = -14,

    Container = -15,

    SearchResults = -16,

    Clipboard = -17,

    CollaborationArea = -18,

    WorkspacesArea = -19,

    CollaborationSpacesPath = -20,

    Folders = -21,

    History = -22,

    WorkspacesVirtualContainer = -23,

    InaccessibleItem = -24,

    NotLoggedInDocument = -25,

    RecentLocationsGroup = -26,

    RepositoryRoot = -27,

    User = -28,

    WorkspaceGroup = -29,

    Bin = -30,

    CabinetPersonal = -31,

    Unknown = -32,

    WorkspaceAll = -33,

    WorkspaceMy = -34,

    MasterFolder = -35,

    FolderShortcut = -36,
    ArchivedCabinet = -37,
    ClmCategory = -38,
    CollaborationSpaceFolder = -39,
    DocumentFilter = -40,
    DocumentTypeEmail = -41,
    EmailMessage = -42,
    ExcelDocument = -43,
    FavoriteWorkspaces = -44,
    FileCabinet = -45,
    GenericMessage = -46,
    HtmlDocument = -47,
    LinkedToFolder = -48,
    LocalCabinet = -49,
    LocationDocuments = -50,
    Matter = -51,
    MhtDocument = -52,
    MyProfileDocument = -53,
    MyProfileDocumentUnderDevelopment = -54,
    MyProfileFolder = -55,
    MyProfileSection = -56,
    NdClick = -57,
    OutlookSavedMailMessage = -58,
    PowerPointDocument = -59,
    Project = -60,
    QueryItemContent = -61,
    QuickViewMatter = -62,
    SharedCabinet = -63,
    SmartItem = -64,
    SubWorkspace = -65,
    Top = -66,
    Topic = -67,
    Transaction = -68,
    Unavailable = -69,
    WordDocument = -70,
    WorkPage = -71,
    ZentaNorFile = -72,
    MyDocuments = -73,
    PersonalWorkspace = -74,
    GlobalWorkspace = -75,
    Department = -76
  }

  public static class StorageItemTypeHelper
  {
    /// <summary>
    /// Holds the same seven members that IsNdContainerItem accepts; CanBeRecentLocation checks
    /// against this list.
    /// </summary>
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

    /// <summary>
    /// The two cabinet members, the same pair IsCabinet matches.
    /// </summary>
    public static readonly List<StorageItemType>
      CabinetStorageItemTypes = new() { StorageItemType.Cabinet, StorageItemType.CabinetWithWorkspaces };

    /// <summary>
    /// Cabinet, CabinetWithWorkspaces and CabinetFolders always count. Workspace counts only when
    /// allowFileInWorkspaces is false; null or true leaves it out. For example, (Workspace, false)
    /// gives true and (Workspace, null) gives false. Any other member gives false.
    /// </summary>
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

    /// <summary>
    /// Uses list equality, so a combined value such as Cabinet | Folder gives false.
    /// </summary>
    public static bool CanBeRecentLocation(this StorageItemType item) =>
      supportedRecentItemTypes.Contains(item);
  }
}
