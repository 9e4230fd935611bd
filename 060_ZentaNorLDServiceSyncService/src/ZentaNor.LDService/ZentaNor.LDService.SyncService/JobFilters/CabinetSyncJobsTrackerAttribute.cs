/*
 * Tracks cabinet-keyed jobs through the shared base tracking attribute, which receives the delete
 * and synchronize cabinet job types through NotTrackingJobTypes. The set key is the cabinet id
 * unchanged. A job is added to the set while its state is anything other than succeeded, failed or
 * deleted.
 */
using System.Collections.Generic;
using Hangfire.States;
using ZentaNor.LDService.SyncService.Jobs;

namespace ZentaNor.LDService.SyncService.JobFilters
{
	public class CabinetSyncJobsTrackerAttribute : BaseJobsTrackingAttribute
	{
		public static readonly System.Type[] NotTrackingJobTypes = {typeof(DeleteCabinetJob), typeof(SynchronizeCabinetJob)};
		private static readonly HashSet<string> finalStates = new HashSet<string>
		{
			SucceededState.StateName, FailedState.StateName, DeletedState.StateName
		};

		public CabinetSyncJobsTrackerAttribute() : base(NotTrackingJobTypes)
		{
		}

		protected override string GetKey(string cabinetId)
		{
			return cabinetId;
		}

		protected override bool ShouldAddJobToSet(string stateName)
		{
			return !finalStates.Contains(stateName);
		}
	}
}
