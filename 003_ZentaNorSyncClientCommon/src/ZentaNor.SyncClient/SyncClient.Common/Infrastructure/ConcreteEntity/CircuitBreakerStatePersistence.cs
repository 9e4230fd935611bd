/*
 * Stores the per-user triggered flag as a field of that user's SyncInfo record. Each call opens
 * its own storage instance and disposes it before returning, so no storage state is held between
 * calls.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity
{
    using System.Linq;

    using ZentaNor.Client.Common.Contracts.Interfaces;
    using ZentaNor.SyncClient.Common.DAL;
    using ZentaNor.SyncClient.Common.DAL.Models;
    using ZentaNor.SyncClient.Common.Helpers;
    using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;

    public class CircuitBreakerStatePersistence : ICircuitBreakerStatePersistence
    {
        private readonly INdSyncStorageProvider ndSyncStorageProvider;
        private readonly IUserAdapter userAdapter;

        public CircuitBreakerStatePersistence(INdSyncStorageProvider ndSyncStorageProvider, IUserAdapter userAdapter)
        {
            this.ndSyncStorageProvider = ndSyncStorageProvider;
            this.userAdapter = userAdapter;
        }

        /// <summary>
        /// Uses the currently logged-in user rather than a passed id; a blank id or a missing
        /// record both yield false.
        /// </summary>
        public bool GetPersistedCircuitBreakerState()
        {
            var userId = this.userAdapter.GetLoggedInUserId();
            if (string.IsNullOrWhiteSpace(userId))
            {
                return false;
            }

            using (var ndSyncStorage = this.ndSyncStorageProvider.GetNdSyncStorage())
            {
                var syncInfo = this.GetUserSyncInfo(userId, ndSyncStorage);

                return syncInfo?.IsCircuitBreakerTriggered ?? false;
            }
        }

        public void SaveCircuitBreakerState(string userId, bool isCircuitBreakerTriggered)
        {
            using (var ndSyncStorage = this.ndSyncStorageProvider.GetNdSyncStorage())
            {
                var syncInfo = this.GetUserSyncInfo(userId, ndSyncStorage);
                // A missing record is not created, so saving for an unknown user is silently
                // skipped; an unchanged value skips SaveChanges.
                if (syncInfo == null || syncInfo.IsCircuitBreakerTriggered == isCircuitBreakerTriggered)
                {
                    return;
                }

                syncInfo.IsCircuitBreakerTriggered = isCircuitBreakerTriggered;
                ndSyncStorage.SaveChanges();
            }
        }

        /// <summary>
        /// Exact string match on UserId, taking the first match; returns null when no record
        /// exists.
        /// </summary>
        private SyncInfo GetUserSyncInfo(string userId, INdSyncStorage ndSyncStorage)
        {
            return ndSyncStorage.SyncInfos.FirstOrDefault(userSyncInfo => userSyncInfo.UserId == userId);
        }
    }
}
