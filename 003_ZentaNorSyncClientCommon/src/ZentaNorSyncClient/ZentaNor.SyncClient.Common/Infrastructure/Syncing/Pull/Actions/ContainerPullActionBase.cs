/*
 * Base for pull actions whose target is a container. It reports a container target and derives the
 * container type from the change command's item id through the injected converter. Subclasses
 * still supply the action type and the execution step.
 */
using Microsoft.Practices.Unity;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Actions
{
    public abstract class ContainerPullActionBase : PullActionBase
    {
        private readonly IEnvelopeIdToNdSyncContainerTypeConverter envelopeIdToNdSyncContainerTypeConverter;

        protected ContainerPullActionBase(IUnityContainer unityContainer, IActionLogger actionLogger, IExceptionLogger exceptionLogger,
            IEnvelopeIdToNdSyncContainerTypeConverter envelopeIdToNdSyncContainerTypeConverter)
            : base(unityContainer, actionLogger, exceptionLogger)
        {
            this.envelopeIdToNdSyncContainerTypeConverter = envelopeIdToNdSyncContainerTypeConverter;
        }

        public override bool IsTargetItemContainer => true;
        /// <summary>
        /// Computed on every read and not cached, so it follows ChangeCommand as it is at that
        /// moment; ChangeCommand must already be set when this is read.
        /// </summary>
        public virtual NdSyncContainerType ContainerType => envelopeIdToNdSyncContainerTypeConverter.GetNdSyncContainerType(ChangeCommand.ItemId);
    }
}
