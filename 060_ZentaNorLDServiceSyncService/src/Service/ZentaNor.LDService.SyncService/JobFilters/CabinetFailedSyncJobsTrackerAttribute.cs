/*
 * Keeps a per-cabinet set of ids of jobs whose current state is Failed. A job is added when it
 * enters Failed and removed when it moves from Failed to any other state. Jobs without a cabinet
 * id are not tracked.
 */
using System;
using Hangfire.States;
using JetBrains.Annotations;
using ZentaNor.LDService.SyncService.Jobs;

namespace ZentaNor.LDService.SyncService.JobFilters
{
    public class CabinetFailedSyncJobsTrackerAttribute : BaseJobsTrackingAttribute
    {
        /// <summary>
        /// Jobs of these types never enter or leave the failed set, even when they fail.
        /// </summary>
        public static readonly Type[] NotTrackingJobTypes = 
        {
            typeof(DeleteCabinetJob)
        };

        public CabinetFailedSyncJobsTrackerAttribute()
            : base(NotTrackingJobTypes)
        {
        }

        protected override string GetKey(string cabinetId)
        {
            return JobParameterHelper.GetFailedJobCabinetSetKey(cabinetId);
        }

        protected override bool ShouldAddJobToSet(string stateName)
        {
            return stateName == FailedState.StateName;
        }

        protected override bool ShouldRemoveIfNotAddedFromSet([CanBeNull] string previousStateName)
        {
            return previousStateName == FailedState.StateName;
        }
    }
}
