/*
 * An election filter that stops Hangfire's automatic retry for chosen exception types. When a
 * retry is about to schedule the job again, it looks back through the states already traversed for
 * a failure caused by one of those types. If it finds one, it swaps the scheduled state for a
 * deletion or a fresh failure, depending on OnDisableAutomaticRetry.
 */
using System;
using System.Linq;
using Hangfire;
using Hangfire.Common;
using Hangfire.States;
using ZentaNor.LDService.SyncService.Properties;

namespace ZentaNor.LDService.SyncService.JobFilters
{
	internal sealed class DisableAutomaticRetryAttribute : JobFilterAttribute, IElectStateFilter
	{
		private readonly Type[] exceptionTypes;

		public DisableAutomaticRetryAttribute(params Type[] exceptionTypes)
		{
			this.exceptionTypes = exceptionTypes;
		    Order = 960;
		}

		public void OnStateElection(ElectStateContext context)
		{
			if (!(context.CandidateState is ScheduledState))
				return;

			var failedState = context.TraversedStates
				.OfType<FailedState>()
				.FirstOrDefault(state => exceptionTypes.Any(exceptionType => state.Exception.GetType() == exceptionType));

			if (failedState == null)
				return;

			var reason = string.Format(Resource.DisableAutomaticRetryAttributeReason,
				failedState.Exception.GetType().Name);

			// Only AttemptsExceededAction.Delete deletes the job. Any other value fails it again
			// with the same exception and the new reason.
			if (OnDisableAutomaticRetry == AttemptsExceededAction.Delete)
				context.CandidateState = new DeletedState { Reason = reason };
			else
				context.CandidateState = new FailedState(failedState.Exception) { Reason = reason };
		}

		public AttemptsExceededAction OnDisableAutomaticRetry { get; set; }
	}
}
