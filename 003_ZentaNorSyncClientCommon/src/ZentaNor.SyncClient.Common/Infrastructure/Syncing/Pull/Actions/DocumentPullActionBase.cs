/*
 * Base for pull actions that target documents rather than containers; it fixes
 * IsTargetItemContainer to false and passes its dependencies straight to PullActionBase.
 */
using Microsoft.Practices.Unity;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.Client.Common.Contracts.Interfaces;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Actions
{
    public abstract class DocumentPullActionBase : PullActionBase
    {
        protected DocumentPullActionBase(IUnityContainer unityContainer, IActionLogger actionLogger, IExceptionLogger exceptionLogger)
            : base(unityContainer, actionLogger, exceptionLogger)
        {
        }

        public override bool IsTargetItemContainer => false;
    }
}
