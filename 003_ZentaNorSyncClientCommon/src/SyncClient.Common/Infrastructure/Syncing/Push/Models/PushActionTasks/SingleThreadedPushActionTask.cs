/*
 * Push task that runs alone. Wait blocks until every task in the shared ongoing-actions dictionary
 * has finished, then empties that dictionary. The action then runs synchronously on the launching
 * thread.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ZentaNor.Client.Common.Contracts.Interfaces;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models.PushActionTasks
{
	public class SingleThreadedPushActionTask : PushActionTaskBase
	{
		private Dictionary<string, PushActionTaskBase> ongoingPushActions;

		public override bool IsMultiThreadingTask => false;
		public override bool IsContinuationTask => false;

		public SingleThreadedPushActionTask(IPushActionProcessor pushActionProcessor,IExceptionLogger exceptionLogger)
			: base(pushActionProcessor, exceptionLogger)
		{
		}

		public SingleThreadedPushActionTask Initialize(Dictionary<string, PushActionTaskBase> ongoingPushActions)
		{
			this.ongoingPushActions = ongoingPushActions;

			return this;
		}

		protected override void Wait(CancellationToken token)
		{
			// If the token is cancelled, WaitAll throws and the dictionary is left uncleared.
			Task.WaitAll(ongoingPushActions.Values.Select(t => t.ActionTask).ToArray(), token);

			ongoingPushActions.Clear();

		}

		protected override Task Run(CancellationToken token)
		{
            RunPushAction(token);

            // The action has already finished, so the returned task is already complete.
            return Task.Delay(0);
        }
	}
}
