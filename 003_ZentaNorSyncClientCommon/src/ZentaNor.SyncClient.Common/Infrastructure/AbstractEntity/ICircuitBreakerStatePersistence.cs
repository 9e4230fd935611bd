/*
 * Declares reading the persisted triggered state, which takes no user id, and saving that state
 * for a given user id.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity
{
    public interface ICircuitBreakerStatePersistence
    {
        bool GetPersistedCircuitBreakerState();

        void SaveCircuitBreakerState(string userId, bool isCircuitBreakerTriggered);
    }
}
