namespace ZentaNor.Client.COM.Enums;

/// <summary>
/// Defines an enumeration for the errors that occur when saving a document.
/// </summary>
/// <remarks>
/// With application version 5.4.0 this enum can be automatically imported in winvbs scripts.
/// All enums defined in this file can be used in winvbs as follows:
/// nd.SaveFailureReason.DocumentLocked or ZentaNor.Client.COM.Enums.SaveFailureReason.DocumentLocked
/// </remarks>
public enum SaveFailureReason
{
    /// <summary>
    /// Unknown is 0, the default of an unassigned field. NotSet is the separate value 7. Scripts
    /// see these numbers, so keep them fixed.
    /// </summary>
    Unknown = 0,
    DocumentLocked = 1,
    DocumentSigned = 2,
    NoEditRights = 3,
    DocumentCheckedOut = 4,
    RenviDexIsOffline = 5,
    ConnectionIssues = 6,
    NotSet = 7,
    FileTooLarge = 8
}
