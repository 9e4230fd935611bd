/*
 * Declares two parameterless operations on the sync root folders and their content.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity
{
    public interface INdSyncRootFolderHelper
    {
        void AdjustRootFolders();
        void CheckNdSyncFolderContent();
    }
}
