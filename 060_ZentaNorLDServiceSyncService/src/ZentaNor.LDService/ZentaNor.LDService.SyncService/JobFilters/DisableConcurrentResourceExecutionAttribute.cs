/*
 * Keeps jobs that share a resource from running at the same time by holding a distributed lock in
 * Hangfire storage for the duration of each run. OnPerforming builds a resource name from the
 * format string and the job's arguments, acquires the lock and stores the handle in the filter
 * context items. OnPerformed takes the handle back out and disposes it, which releases the lock.
 * If acquiring the lock times out, the job fails with a DistributedLockTimeoutException. Unless
 * OnDistributedLockTimeout is Default, OnStateElection then sees that failure and deletes the job
 * instead of letting it be retried or left failed. The static helpers let job code take the same
 * lock outside the filter pipeline.
 */
using System;
using System.Linq;
using EnsureThat;
using Hangfire.Common;
using Hangfire.Server;
using Hangfire.States;
using Hangfire.Storage;
using ZentaNor.LDService.Common.Annotations;
using ZentaNor.LDService.SyncService.Jobs;
using ZentaNor.LDService.SyncService.Properties;

namespace ZentaNor.LDService.SyncService.JobFilters
{
	internal sealed class DisableConcurrentResourceExecutionAttribute : JobFilterAttribute, IServerFilter, IElectStateFilter
	{
		private const string FilterContextDistributedLockItemName = "DisableConcurrentExecutionDistributedLock";
		private readonly int timeoutInSeconds;
		private readonly string resourceNameFormat;
		private const int DefaultTimeoutInSeconds = 1;

		internal static IDisposable AcquireDistributedLock(IStorageConnection connection, DisableConcurrentResourceExecutionAttribute attribute, Job job)
		{
			var resource = attribute.GetResource(job);
		    // A timeout of 0 seconds is allowed by the constructor check and means the lock is not
		    // waited for.
		    var lockTimeout = TimeSpan.FromSeconds(attribute.timeoutInSeconds);

			return connection.AcquireDistributedLock(resource, lockTimeout);
		}

		internal static DisableConcurrentResourceExecutionAttribute GetAttribute<T>() where T : BaseServiceJob
		{
			// Returns null when the job type does not carry the attribute. Inherited attributes
			// are searched too.
			return typeof(T).GetCustomAttributes(typeof(DisableConcurrentResourceExecutionAttribute), true).FirstOrDefault() as DisableConcurrentResourceExecutionAttribute;
		}
	    
		public DisableConcurrentResourceExecutionAttribute([NotNullOrWhiteSpace] string resource, int timeoutInSeconds = DefaultTimeoutInSeconds, int maxConcurrentRequests = 1)
		{
			var resourceNameFormat = resource;
			ResourceCountAllowed = maxConcurrentRequests;
			Ensure.String.IsNotNullOrWhiteSpace(resourceNameFormat, nameof(resourceNameFormat));
			Ensure.Comparable.IsGte(timeoutInSeconds, 0, nameof(timeoutInSeconds));

			this.timeoutInSeconds = timeoutInSeconds;
			this.resourceNameFormat = resourceNameFormat;
		    Order = 900;
		}

		public void OnPerforming(PerformingContext filterContext)
		{
		    var distributedLock = AcquireDistributedLock(filterContext.Connection, this, filterContext.BackgroundJob.Job);
			// The handle is stored under a fixed key so OnPerformed can find and release this
			// exact lock.
			filterContext.Items[FilterContextDistributedLockItemName] = distributedLock;
		}

		public void OnPerformed(PerformedContext filterContext)
		{
			// The handle is only present if OnPerforming stored it, so OnPerformed throws rather
			// than leave a lock unaccounted for.
			if (!filterContext.Items.ContainsKey(FilterContextDistributedLockItemName))
				throw new InvalidOperationException(Resource.CanNotReleaseADistributedLock);
			((IDisposable) filterContext.Items[FilterContextDistributedLockItemName]).Dispose();
		}

		public void OnStateElection(ElectStateContext context)
		{
		    if (OnDistributedLockTimeout == DistributedLockTimeoutAction.Default)
		        return;

		    if (context.CandidateState is ScheduledState == false && context.CandidateState is FailedState == false)
				return;

			// The candidate state is checked first, then every state traversed during this
			// election, so a timeout seen anywhere in the chain counts.
			var failedStates = new[] { context.CandidateState }.Concat(context.TraversedStates).OfType<FailedState>();

			var isDistributedLockTimeoutException = failedStates.Any(state => state.Exception is DistributedLockTimeoutException);

			if (isDistributedLockTimeoutException)
			{
				var resource = GetResource(context.BackgroundJob.Job);

				context.CandidateState = new DeletedState
				{
					Reason = string.Format(Resource.JobHasBeenBeingAlredyExecutedFor, resource)
				};
			}
		}

		// How many jobs may hold the resource at once; every job here allows one.
		public int ResourceCountAllowed { get; set; }
		public DistributedLockPrefix Prefix { get; set; }
		public DistributedLockTimeoutAction OnDistributedLockTimeout { get; set; }

		public override string ToString()
		{
			return $"{Prefix}:{resourceNameFormat}";
		}

		/// <summary>
		/// Example: format "cabinet:{0}" with args ["42"] gives "cabinet:42". Format "cabinet:{1}"
		/// with one arg throws FormatException, so the raw format is used. With Prefix JobName, the
		/// result becomes "&lt;job.ToString()&gt;:cabinet:42".
		/// </summary>
		private string GetResource(Job job)
		{
			string resource;

			try
			{
				resource = string.Format(resourceNameFormat, job.Args.ToArray());
			}
			catch (FormatException)
			{
				resource = resourceNameFormat;
			}

			if (Prefix != DistributedLockPrefix.JobName)
				return resource;

			return $"{job}:{resource}";
		}
	}
}
