/*
 * Enumerates check-in and release outcomes; None is value 0, so it is the default.
 */
namespace ZentaNor.Client.Common.Contracts.Models
{
    public enum CheckinResult
    {
        None,
        Checkin,
        Release,
        CheckinNotAllowedOnReadOnly,
        ReleasedContainerAndFileWasNotOfficial,
        ReleasedFile,
        ReleasedFileAndContainerAlreadyReleased,
        Success
    }
}
