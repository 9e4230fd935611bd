/*
 * Hangfire state filter that mirrors job state changes into per-cabinet sets, writing through the
 * same transaction that applies the new state. OnStateApplied reads the cabinet id from the job
 * and asks the subclass for that cabinet's set key. It adds the job id when the subclass accepts
 * the new state; otherwise it removes the id if the subclass approves based on the old state.
 * Unapplying a state changes nothing.
 */
using System;
using System.Collections.Generic;
using Hangfire.Common;
using Hangfire.States;
using Hangfire.Storage;
using JetBrains.Annotations;
using Hangfire;
using ZentaNor.LDService.SyncService.Jobs;

namespace ZentaNor.LDService.SyncService.JobFilters
{
    public abstract class BaseJobsTrackingAttribute : JobFilterAttribute, IApplyStateFilter
    {
        private readonly HashSet<Type> notTrackingJobTypes;

        protected BaseJobsTrackingAttribute(params Type[] notTrackingJobTypes)
        {
            // A null array gives an empty set, so every job type is tracked.
            this.notTrackingJobTypes = notTrackingJobTypes == null ? 
                new HashSet<Type>() : new HashSet<Type>(notTrackingJobTypes);
        }

        [NotNull]
        protected abstract string GetKey([NotNull] string cabinetId);

        protected abstract bool ShouldAddJobToSet([CanBeNull] string stateName);

        protected virtual bool ShouldRemoveIfNotAddedFromSet([CanBeNull] string previousStateName) => true;

        public void OnStateApplied([NotNull] ApplyStateContext context, [NotNull] IWriteOnlyTransaction transaction)
        {
            // Jobs with no Job data, or of an excluded type, leave the sets untouched.
            if (context.BackgroundJob.Job == null || notTrackingJobTypes.Contains(context.BackgroundJob.Job.Type))
            {
                return;
            }

            string cabinetId = JobParameterHelper.ObtainCabinetIdFromJob(context.BackgroundJob.Job);
            if (string.IsNullOrEmpty(cabinetId))
            {
                return;
            }

            string key = GetKey(cabinetId);
            if (ShouldAddJobToSet(context.NewState.Name))
            {
                transaction.AddToSet(key, context.BackgroundJob.Id);
            }
            else if (ShouldRemoveIfNotAddedFromSet(context.OldStateName))
            {
                transaction.RemoveFromSet(key, context.BackgroundJob.Id);
            }
        }

        public void OnStateUnapplied([NotNull] ApplyStateContext context, [NotNull] IWriteOnlyTransaction transaction)
        {
        }
    }
}
