/*
 * Declares the quarantine folder path, its creation for a user with a given storage, and a check
 * that the folder exists.
 */
using ZentaNor.SyncClient.Common.DAL;

namespace ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity
{
    public interface IQuarantineFolderManager
    {
        string QuarantineFolderFullPath { get; }
        void CreateQuarantineFolder(string userId, INdSyncStorage ndSyncStorage);
        bool CheckIfFolderExists();
    }
}
