/*
 * Common shape of a push task. Initialize stores the action, the shared result collector and a
 * key. Launch calls the subclass's Wait and then Run, keeping the returned task as ActionTask.
 * Subclasses decide how Wait blocks and where RunPushAction executes.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActions;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models.PushActionTasks
{
	public abstract class PushActionTaskBase
	{
		private readonly IPushActionProcessor pushActionProcessor;
		private readonly IExceptionLogger exceptionLogger;

		private PushActionBase pushAction;
		private PushSyncResult pushSyncResult;

		public abstract bool IsMultiThreadingTask { get; }
		public abstract bool IsContinuationTask { get; }

		public virtual Task ActionTask { get; private set; }
		public virtual string ActionKey { get; private set; }

		protected PushActionTaskBase(IPushActionProcessor pushActionProcessor, IExceptionLogger exceptionLogger)
		{
			this.pushActionProcessor = pushActionProcessor;
			this.exceptionLogger = exceptionLogger;
		}

		/// <summary>
		/// Must be called, along with the subclass's own Initialize, before Launch, since
		/// RunPushAction uses both stored objects.
		/// </summary>
		public PushActionTaskBase Initialize(PushActionBase pushAction, PushSyncResult pushSyncResult, string pushActionTaskKey)
		{
			this.pushAction = pushAction;
			this.pushSyncResult = pushSyncResult;

			ActionKey = pushActionTaskKey;

			return this;
		}

		public virtual void Launch(CancellationToken token)
		{
			Wait(token);
			ActionTask = Run(token);
		}

		protected abstract void Wait(CancellationToken token);
		protected abstract Task Run(CancellationToken token);

		protected virtual void RunPushAction(CancellationToken token)
		{
			// Errors are logged and swallowed, so a failing action neither faults ActionTask nor
			// reaches the result collector.
			try
			{
				var pushActionInfoWithResult = pushActionProcessor.ProcessPushAction(pushAction, token);

				pushSyncResult.ProcessPushActionResult(pushActionInfoWithResult);
			}
			catch (Exception exception)
			{
				exceptionLogger.Log(exception, true, false);
			}
		}
	}
}
