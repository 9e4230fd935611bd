/*
 * Push task that runs only after a parent task finishes and shares the multi-threading semaphore.
 * Launch does not block, because the semaphore slot is taken inside the continuation. The action
 * therefore waits for both the parent and a free slot.
 */
using System.Threading;
using System.Threading.Tasks;
using ZentaNor.Client.Common.Contracts.Interfaces;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models.PushActionTasks
{
	public class ContinuationPushActionTask : PushActionTaskBase
	{
		private Task parentTask;
		private SemaphoreSlim multiThreadingSemaphore;

		public override bool IsMultiThreadingTask => true;
		public override bool IsContinuationTask => true;

		public ContinuationPushActionTask(IPushActionProcessor pushActionProcessor, IExceptionLogger exceptionLogger)
			: base(pushActionProcessor, exceptionLogger)
		{
		}

		public ContinuationPushActionTask Initialize(Task parentTask, SemaphoreSlim multiThreadingSemaphore)
		{
			this.parentTask = parentTask;
			this.multiThreadingSemaphore = multiThreadingSemaphore;
			return this;
		}

		protected override void Wait(CancellationToken token)
		{
		}

		protected override Task Run(CancellationToken token)
		{
            // Reusing an existing ActionTask keeps a repeated Launch from chaining a second
            // continuation. The continuation runs whatever the parent's outcome.
            return ActionTask ?? parentTask.ContinueWith(_ => RunPushAction(token), token);
        }

		protected override void RunPushAction(CancellationToken token)
		{
            // Taken before the try, so Release runs only after a successful Wait.
            multiThreadingSemaphore.Wait(token);
            try
			{
				base.RunPushAction(token);
			}
			finally
			{
				multiThreadingSemaphore.Release();
			}
		}
	}
}
