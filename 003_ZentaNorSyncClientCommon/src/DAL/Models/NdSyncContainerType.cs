/*
 * Container kinds with explicit values 1 to 7, so zero matches no member.
 */
namespace ZentaNor.SyncClient.Common.DAL.Models
{
    public enum NdSyncContainerType
    {
        Folder = 1,
        Repository = 2,
        Cabinet = 3,
        Workspace = 4,
        Filter = 5,
        CollaborationSpace = 6,
        CabinetFolder = 7
    }
}
