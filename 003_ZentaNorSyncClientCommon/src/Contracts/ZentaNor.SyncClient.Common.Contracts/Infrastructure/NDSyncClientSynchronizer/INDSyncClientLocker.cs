/*
 * Returns an object for each envelope identifier, which callers can lock on.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.NDSyncClientSynchronizer
{
    public interface INDSyncClientLocker
    {
        object GetLockObject(string envelopeId);
    }
}
