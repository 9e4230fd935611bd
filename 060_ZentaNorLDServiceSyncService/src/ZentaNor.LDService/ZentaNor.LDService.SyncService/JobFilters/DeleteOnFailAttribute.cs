/*
 * An election filter that replaces any elected FailedState with a DeletedState carrying a resource
 * reason text, so the job ends up deleted rather than left among failed jobs. Its Order of 980 is
 * the highest among the filters here.
 */
using Hangfire.Common;
using Hangfire.States;
using ZentaNor.LDService.SyncService.Properties;

namespace ZentaNor.LDService.SyncService.JobFilters
{
    internal sealed class DeleteOnFailAttribute : JobFilterAttribute, IElectStateFilter
	{
		public DeleteOnFailAttribute()
		{
		    Order = 980;
		}

		public void OnStateElection(ElectStateContext context)
		{
			if (!(context.CandidateState is FailedState))
				return;

			context.CandidateState = new DeletedState
			{
				Reason = Resource.DeleteOnFailAttributeReason
			};
		}
	}
}
