/*
 * Turns the container sync items supplied by a subclass into ContainerToSynchronize entries
 * holding the envelope id and user id. Containers that the converter classifies as workspaces are
 * left out.
 */
using System.Collections.Generic;
using System.Linq;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Providers.ContainersToSynchronize
{
    public abstract class ContainersToSynchronizeProviderBase:IContainersToSynchronizeProvider
    {
        private readonly IEnvelopeIdToNdSyncContainerTypeConverter envelopeIdToNdSyncContainerTypeConverter;

        protected ContainersToSynchronizeProviderBase(IEnvelopeIdToNdSyncContainerTypeConverter envelopeIdToNdSyncContainerTypeConverter)
        {
            this.envelopeIdToNdSyncContainerTypeConverter = envelopeIdToNdSyncContainerTypeConverter;
        }

        /// <summary>
        /// GetContainers runs at once, while the workspace filter and the projection run only when
        /// the caller enumerates, and again on each enumeration.
        /// </summary>
        public IEnumerable<ContainerToSynchronize> GetContainersToSynchronize()
        {
            return GetContainers()
                .Where(CheckIfChangeListCanBeObtained)
                .Select(ToContainerToSynchronize);
        }

        protected abstract IEnumerable<SyncItem> GetContainers();

        /// <summary>
        /// Only the workspace type is rejected; every other container type passes.
        /// </summary>
        private bool CheckIfChangeListCanBeObtained(SyncItem containerSyncItem)
        {
            var currentContainerType = envelopeIdToNdSyncContainerTypeConverter.GetNdSyncContainerType(containerSyncItem.EnvelopeId);
            return currentContainerType != NdSyncContainerType.Workspace;
        }

        private ContainerToSynchronize ToContainerToSynchronize(SyncItem containerSyncItem)
        {
            return new ContainerToSynchronize
            {
                EnvelopeId = containerSyncItem.EnvelopeId,
                UserId = containerSyncItem.UserId
            };
        }
    }
}
