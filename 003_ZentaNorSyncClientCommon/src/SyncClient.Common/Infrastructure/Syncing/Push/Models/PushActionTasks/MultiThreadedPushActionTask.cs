/*
 * Push task that runs on the thread pool, limited by a shared semaphore. Launch blocks in Wait
 * until a slot is free, then starts the action without waiting for it to finish.
 */
using System.Threading;
using System.Threading.Tasks;
using ZentaNor.Client.Common.Contracts.Interfaces;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models.PushActionTasks
{
	public class MultiThreadedPushActionTask : PushActionTaskBase
	{
		private SemaphoreSlim multiThreadingSemaphore;

		public override bool IsMultiThreadingTask => true;
		public override bool IsContinuationTask => false;

		public MultiThreadedPushActionTask(IPushActionProcessor pushActionProcessor, IExceptionLogger exceptionLogger)
			: base(pushActionProcessor, exceptionLogger)
		{
		}

		public MultiThreadedPushActionTask Initialize(SemaphoreSlim multiThreadingSemaphore)
		{
			this.multiThreadingSemaphore = multiThreadingSemaphore;
			return this;
		}

		protected override void Wait(CancellationToken token)
		{
			multiThreadingSemaphore.Wait(token);
		}

		protected override Task Run(CancellationToken token)
		{
			// The continuation releases the slot whatever the outcome, including cancellation.
			// ActionTask is this continuation, so waiting on it also covers the release.
			return Task
				.Run(() => RunPushAction(token), token)
				.ContinueWith(t => multiThreadingSemaphore.Release());
		}
	}
}
