/*
 * Picks and prepares the task wrapper that will run one push action, depending on whether the
 * action may run in parallel and what is already running for the same item path. Actions that
 * forbid multithreading get a single-threaded task that is handed the ongoing-tasks dictionary.
 * Otherwise the dictionary is read by the action's key. A still-running continuation is reused. A
 * running multithreaded task gets a continuation chained onto it. In every other case a new
 * multithreaded task is created that shares the semaphore. Each newly created task is then
 * initialized with the action, the result object and the key.
 */
using System.Collections.Generic;
using System.Threading;
using Microsoft.Practices.Unity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models.PushActionTasks;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActions;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Factories
{
	public class PushActionTaskFactory : IPushActionTaskFactory
	{
		private readonly IUnityContainer unityContainer;

		public PushActionTaskFactory(IUnityContainer unityContainer)
		{
			this.unityContainer = unityContainer;
		}

		public PushActionTaskBase GetPushActionTask(PushActionBase pushAction, Models.PushSyncResult pushSyncResult,
			SemaphoreSlim multiThreadingSemaphore, Dictionary<string, PushActionTaskBase> ongoingPushActionsTasks)
		{
			PushActionTaskBase pushActionTask;

			string pushActionTaskKey = GetPushActionTaskKey(pushAction);

			if (!pushAction.IsMultiThreadingAllowed)
			{
				pushActionTask = CreateSingleThreadedPushActionTask(ongoingPushActionsTasks);
			}
			else
			{
				var alreadyRunningPushActionTask = GetOngoingPushActionTaskForSameTarget(pushActionTaskKey, ongoingPushActionsTasks);

				// An unfinished continuation for the same path is returned as it is, without being
				// initialized with this action or result.
				if (CheckIfAlreadyRunningPushActionTaskIsOngoingContinuationTask(alreadyRunningPushActionTask))
				{
					return alreadyRunningPushActionTask;
				}

				// Only a multithreaded, non-continuation task under the same key gets a
				// continuation. A key with no task, a single-threaded task, or a finished
				// continuation all lead to a fresh multithreaded task.
				pushActionTask = CheckIfContinuationTaskShouldBeCreated(alreadyRunningPushActionTask)
					? CreateContinuationPushActionTask(alreadyRunningPushActionTask, multiThreadingSemaphore)
					: CreateMultiThreadedPushActionTask(multiThreadingSemaphore);
			}

			// Initialize returns the task, so the wrapper comes back ready to run.
			return pushActionTask.Initialize(pushAction, pushSyncResult, pushActionTaskKey);
		}

		private PushActionTaskBase GetOngoingPushActionTaskForSameTarget(string pushActionTaskKey,
			Dictionary<string, PushActionTaskBase> ongoingPushActionsTasks)
		{
			ongoingPushActionsTasks.TryGetValue(pushActionTaskKey, out var ongoingPushActionTask);

			return ongoingPushActionTask;
		}

		private bool CheckIfAlreadyRunningPushActionTaskIsOngoingContinuationTask(
			PushActionTaskBase alreadyRunningPushActionTask)
		{
			return alreadyRunningPushActionTask != null &&
			       alreadyRunningPushActionTask.IsContinuationTask &&
			       !alreadyRunningPushActionTask.ActionTask.IsCompleted;
		}

		private bool CheckIfContinuationTaskShouldBeCreated(PushActionTaskBase alreadyRunningPushActionTask)
		{
			return alreadyRunningPushActionTask != null &&
			       alreadyRunningPushActionTask.IsMultiThreadingTask &&
			       !alreadyRunningPushActionTask.IsContinuationTask;
		}

		private PushActionTaskBase CreateMultiThreadedPushActionTask(SemaphoreSlim multiThreadingSemaphore)
		{
			var pushActionTask = unityContainer.Resolve<MultiThreadedPushActionTask>();
			return pushActionTask.Initialize(multiThreadingSemaphore);
		}

		private PushActionTaskBase CreateSingleThreadedPushActionTask(Dictionary<string, PushActionTaskBase> ongoingTasks)
		{
			var pushActionTask = unityContainer.Resolve<SingleThreadedPushActionTask>();
			return pushActionTask.Initialize(ongoingTasks);
		}

		private PushActionTaskBase CreateContinuationPushActionTask(PushActionTaskBase parentTask,
			SemaphoreSlim multiThreadingSemaphore)
		{
			var pushActionTask = unityContainer.Resolve<ContinuationPushActionTask>();
			// The continuation is built from the parent's ActionTask, so it is tied to that
			// running task.
			return pushActionTask.Initialize(parentTask.ActionTask, multiThreadingSemaphore);
		}

		/// <summary>
		/// The key is the item's relative path, so two actions on the same path share one
		/// dictionary entry.
		/// </summary>
		private string GetPushActionTaskKey(PushActionBase pushAction)
		{
			return pushAction.ItemRelativePath;
		}
	}
}
