/*
 * Builds ReactiveUI commands that run a given action with each execution's parameter. They use the
 * immediate scheduler, so completion notifications, and with them the action, are delivered on the
 * notifying thread.
 */
using System;
using System.Reactive.Concurrency;
using ReactiveUI;

namespace ZentaNor.Client.Common.Infrastructure
{
	public static class ReactiveCommandHelper
	{
		public static ReactiveCommand<object> CreateSyncCommand(Action<object> actionToExecute)
		{
			// A null canExecute leaves the command always executable.
			return ReactiveCommand.Create(null, Scheduler.Immediate)
				.OnExecuteCompleted(param => actionToExecute(param));
		}

		public static ReactiveCommand<object> CreateSyncCommand(IObservable<bool> canExecute, Action<object> actionToExecute)
		{
			return ReactiveCommand.Create(canExecute, Scheduler.Immediate)
				.OnExecuteCompleted(param => actionToExecute(param));
		}
	}
}
