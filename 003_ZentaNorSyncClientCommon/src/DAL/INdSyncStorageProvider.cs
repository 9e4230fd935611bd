/*
 * Factory contract that hands out an INdSyncStorage instance on request.
 */
namespace ZentaNor.SyncClient.Common.DAL
{
    public interface INdSyncStorageProvider
    {
        INdSyncStorage GetNdSyncStorage();
    }
}
