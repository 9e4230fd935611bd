/*
 * Exposes one read-only integer interval for expiration checks; its unit is not fixed here.
 */
namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface IFolderCleaningSettings
    {
        int ExpirationCheckInterval { get; }
    }
}
