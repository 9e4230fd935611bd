/*
 * Exposes the sync root folder path and the root folder name as read-only strings.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity
{
    public interface INdSyncRootFolderLocationProvider
    {
        string NdSyncRootFolderPath { get; }
        string RootFolderName { get; }
    }
}
