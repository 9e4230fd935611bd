/*
 * Extends the shared processes helper contract with one operation that takes a file path to show
 * inside its folder.
 */
using ZentaNor.Client.Common.Contracts.Interfaces;

namespace ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity
{
    public interface INdSyncProcessesHelper : IProcessesHelper
    {
        void OpenFolderWithSelectedFile(string filePath);
    }
}
