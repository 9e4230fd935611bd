/*
 * Base for pull actions. Initialize stores the change command and returns the same instance, and
 * it must be called before Execute because subclasses read ChangeCommand. Execute resolves a fresh
 * INdSyncStorage from Unity, runs the subclass's ExecutePullAction, saves and disposes the
 * storage. A PathTooLongException marks the action skipped as ItemPathTooLong. Any other exception
 * sets FailedToExecute and is logged. In both exception cases SaveChanges is not reached. The
 * outcome is always logged and wrapped in a PullActionResult.
 */
using System;
using System.IO;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Models;
using Microsoft.Practices.Unity;
using ZentaNor.Client.Common.Contracts.Interfaces;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Actions
{
    public abstract class PullActionBase
    {
        private readonly IUnityContainer unityContainer;
        private readonly IExceptionLogger exceptionLogger;

        protected PullActionBase(
            IUnityContainer unityContainer,
            IActionLogger actionLogger,
            IExceptionLogger exceptionLogger)
        {
            this.unityContainer = unityContainer;
            this.exceptionLogger = exceptionLogger;

            ActionLogger = actionLogger;
        }

        public abstract PullActionType Type { get; }

        public IActionLogger ActionLogger { get; }

        /// <summary>
        /// Skipped means any SkipReason other than None.
        /// </summary>
        public bool IsSkipped => SkipReason != PullActionSkipReason.None;

        public virtual bool FailedToExecute { get; protected set; }

        public virtual PullActionSkipReason SkipReason { get; protected set; } = PullActionSkipReason.None;

        public ChangeCommand ChangeCommand { get; private set; }

        public abstract bool IsTargetItemContainer { get; }

        public PullActionBase Initialize(ChangeCommand pullChangeCommand)
        {
            ChangeCommand = pullChangeCommand;

            return this;
        }

        public PullActionResult Execute()
        {
            try
            {
                // Each Execute call uses its own storage instance, disposed when the using block
                // ends.
                using (var ndSyncStorage = unityContainer.Resolve<INdSyncStorage>())
                {
                    ExecutePullAction(ndSyncStorage);

                    // Also runs when a subclass sets a skip reason and returns normally.
                    ndSyncStorage.SaveChanges();
                }
            }
            catch (PathTooLongException)
            {
                // Treated as a skip rather than a failure, and it is not passed to the exception
                // logger.
                SkipReason = PullActionSkipReason.ItemPathTooLong;
            }
            catch (Exception exception)
            {
                FailedToExecute = true;

                exceptionLogger.Log(exception);
            }

            LogExecutedPullAction();

            return new PullActionResult(this);
        }

        protected abstract void ExecutePullAction(INdSyncStorage ndSyncStorage);

        /// <summary>
        /// A skip takes precedence over a failure. A PathTooLongException therefore logs the
        /// skipped message together with the ItemPathTooLong reason.
        /// </summary>
        protected virtual void LogExecutedPullAction()
        {
            string message;

            if (IsSkipped)
                message = ActionTextHelper.CommandSkippedMessage;
            else if (FailedToExecute)
                message = ActionTextHelper.CommandFailedMessage;
            else
                message = ActionTextHelper.CommandExecutedMessage;

            ActionLogger.Log(message, ChangeCommand, SkipReason);
        }
    }
}
