/*
 * Read-only setting for the interval between expiration checks.
 */
namespace ZentaNor.Client.Common.Interfaces
{
    public interface IFolderCleaningSettings
    {
        int ExpirationCheckInterval { get; }
    }
}
