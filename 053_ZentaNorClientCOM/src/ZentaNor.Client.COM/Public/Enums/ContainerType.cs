namespace ZentaNor.Client.COM.Enums;

/// <summary>
/// Defines the type of container.
/// </summary>
/// <remarks>
/// With application version 5.4.0 this enum can be automatically imported in winvbs scripts.
/// All enums defined in this file can be used in winvbs as follows:
/// nd.ContainerType.CabinetType or ZentaNor.Client.COM.Enums.ContainerType.CabinetType
/// </remarks>
public enum ContainerType
{
    /// <summary>
    /// Numbering starts at 1, so 0 matches no member. IBrowseCabinetInfo.ForbiddenContainerTypes
    /// carries these values as strings.
    /// </summary>
    Repository = 1,

    Cabinet = 2,

    Workspace = 3,

    Folder = 4,

    Filter = 5,

    SavedSearch = 6,

    CollaborationSpace = 7,

    Favorites = 8,

    MyDocuments = 9,

    Library = 10,

    Department = 11
}
