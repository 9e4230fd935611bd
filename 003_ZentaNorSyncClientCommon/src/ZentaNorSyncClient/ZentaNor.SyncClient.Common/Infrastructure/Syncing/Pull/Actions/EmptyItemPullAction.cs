/*
 * A pull action that changes nothing: its execution step is empty, and it reports the Move type
 * with a non-container target.
 */
using Microsoft.Practices.Unity;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Actions
{
    public class EmptyItemPullAction : PullActionBase
    {
        public EmptyItemPullAction(IUnityContainer unityContainer, IActionLogger actionLogger, IExceptionLogger exceptionLogger)
            : base(unityContainer, actionLogger, exceptionLogger)
        {
        }

        /// <summary>
        /// The comparer's weight switch has no Move case, so these actions get int.MaxValue and
        /// sort after every weighted action type.
        /// </summary>
        public override PullActionType Type => PullActionType.Move;
        public override bool IsTargetItemContainer => false;

        protected override void ExecutePullAction(INdSyncStorage ndSyncStorage)
        {
            //do nothing
        }
    }
}
