/*
 * Keeps this device's sync replica record in step with the web service and in local protected
 * storage. RegisterReplica fetches a replica from the service, registers it with the local machine
 * name and app display version, and then saves and caches it. UpdateReplica re-sends the replica
 * only when the machine name or the display version no longer match the stored values. The cached
 * replica is shared across threads, is filled lazily from protected storage, and is cleared on
 * logout.
 */
using System.Threading;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Models;
using ZentaNor.Rest.Contracts.Controllers;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Infrastructure;
using IEnvironmentHelper = ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity.IEnvironmentHelper;

namespace ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity
{
    public class NdSyncReplicaManager : INdSyncReplicaManager
    {
        private const string DeviceType = "win";

        private readonly IRestApiFacade restApiFacade;
        private readonly IProtectedSaver protectedSaver;
        private readonly IEnvironmentHelper environmentHelper;
        private readonly string ndSyncDisplayVersion;
        /// <summary>
        /// Null until first loaded from protected storage or saved, and set back to null by a
        /// logout message; volatile so other threads see these writes.
        /// </summary>
        private volatile NdSyncReplicaInfo cachedReplica;

        public NdSyncReplicaManager(
            IRestApiFacade restApiFacade,
            IProtectedSaver protectedSaver,
            IEnvironmentHelper environmentHelper,
            IAppDisplayVersionProvider appDisplayVersionProvider,
            IEventStream globalEvents,
            IExceptionLogger exceptionLogger)
        {
            this.restApiFacade = restApiFacade;
            this.protectedSaver = protectedSaver;
            this.environmentHelper = environmentHelper;
            ndSyncDisplayVersion = appDisplayVersionProvider.GetAppDisplayVersion();
            // Clearing the cache on logout makes the next GetReplica read protected storage again,
            // rather than returning the previous user's replica.
            globalEvents.Of<LogoutMessage>().SubscribeSafe(_ => cachedReplica = null, exceptionLogger);
        }

        /// <summary>
        /// The steps run in this order: the service's replica Id feeds the registration call, and
        /// the resulting info is persisted and cached. The method does not wait for the chain
        /// before returning.
        /// </summary>
        public void RegisterReplica()
        {
            restApiFacade.V1.Sync.GetReplica()
                .ContinueWith(replica => RegisterNdSyncReplicaOnWeb(replica))
                .ContinueWith(ndSyncReplica => SaveReplica(ndSyncReplica))
                .ThrowException(false);
        }

        public void UpdateReplica()
        {
            // Null when no replica has been saved yet, in which case there is nothing to update.
            var ndSyncReplica = GetReplica();
            if (ndSyncReplica == null)
            {
                return;
            }

            var machineName = environmentHelper.GetMachineName();
            if (!CheckIfReplicaNeedsToBeUpdated(ndSyncReplica, machineName))
            {
                return;
            }

            // The existing ReplicaID is kept; only the device name and version are refreshed.
            var replicaToUpdate = CreateNdSyncReplica(ndSyncReplica.ReplicaID, machineName);
            restApiFacade.V1.Sync.UpdateReplica(replicaToUpdate.ReplicaID, replicaToUpdate.DeviceName, replicaToUpdate.VersionNumber, DeviceType)
                .WithResult(replicaToUpdate)
                .ContinueWith(updatedReplica => SaveReplica(updatedReplica));
        }

        /// <summary>
        /// CompareExchange stores the loaded value only if the cache is still null, so a concurrent
        /// SaveReplica is not overwritten. Two racing callers may both read protected storage, but
        /// only one value is kept.
        /// </summary>
        public NdSyncReplicaInfo GetReplica()
        {
            if (cachedReplica == null)
            {
                Interlocked.CompareExchange(ref cachedReplica, protectedSaver.GetReplica(), null);
            }
            return cachedReplica;
        }

        private NdSyncReplicaInfo RegisterNdSyncReplicaOnWeb(NdReplica ndReplica)
        {
            var createdNdSyncReplica = CreateNdSyncReplica(ndReplica);
            restApiFacade.V1.Sync.RegisterReplica(createdNdSyncReplica.ReplicaID, createdNdSyncReplica.DeviceName, createdNdSyncReplica.VersionNumber, DeviceType);
            return createdNdSyncReplica;
        }

        private NdSyncReplicaInfo CreateNdSyncReplica(NdReplica ndReplica)
        {
            return CreateNdSyncReplica(ndReplica.ReplicaID);
        }

        private NdSyncReplicaInfo CreateNdSyncReplica(string replicaId, string machineName = null)
        {
            // When no machine name is given, the environment helper supplies one, so registration
            // and update both report the current machine.
            return new NdSyncReplicaInfo(replicaId, machineName ?? environmentHelper?.GetMachineName(), ndSyncDisplayVersion);
        }

        private bool CheckIfReplicaNeedsToBeUpdated(NdSyncReplicaInfo ndSyncReplica, string machineName)
        {
            // Example: a stored device name "PC1" with version "2.0", checked against machine
            // "PC1" and display version "2.1", returns true because the version differs.
            return !ndSyncReplica.DeviceName.Equals(machineName) || !ndSyncReplica.VersionNumber.Equals(ndSyncDisplayVersion);
        }

        /// <summary>
        /// The replica is persisted before the cache is set, so a later cache reset by logout
        /// reloads the same saved value.
        /// </summary>
        private void SaveReplica(NdSyncReplicaInfo ndSyncReplica)
        {
            protectedSaver.SaveReplica(ndSyncReplica);
            Interlocked.Exchange(ref cachedReplica, ndSyncReplica);
        }
    }
}
