/*
 * Treats two failed-job records as duplicates when their jobs have the same type and argument
 * lists that are equal item by item. Fields such as failure time or reason are not compared.
 * Callers can pass it to Hangfire-agnostic collection helpers such as Distinct to collapse
 * repeated failures.
 */
namespace ZentaNor.LDService.SyncService.Jobs.Maintenance
{
    using System;
    using System.Collections.Generic;

    using Hangfire.Storage.Monitoring;

    public class FailedJobsComparer : IEqualityComparer<FailedJobDto>
    {
        public bool Equals(FailedJobDto x, FailedJobDto y)
        {
            if (ReferenceEquals(y, null) && ReferenceEquals(x, null))
            {
                return true;
            }

            if (ReferenceEquals(x, null) || ReferenceEquals(y, null))
            {
                return false;
            }

            // A record with no Job never matches, even when it is compared with itself, so such
            // records are never collapsed.
            if (Equals(x.Job, null) || Equals(y.Job, null))
            {
                return false;
            }

            if (x.Job.Type != y.Job.Type)
            {
                return false;
            }

            if (x.Job.Args.Count != y.Job.Args.Count)
            {
                return false;
            }

            for (var i = 0; i < x.Job.Args.Count; i++)
            {
                // Uses object.Equals, so boxed values and strings compare by value. Other argument
                // objects compare by their own Equals.
                if (!Equals(x.Job.Args[i], y.Job.Args[i]))
                {
                    return false;
                }
            }

            return true;
        }

        public int GetHashCode(FailedJobDto obj)
        {
            // Returns the comparer's own hash whatever obj is. Every record lands in one bucket,
            // and Equals alone decides matches.
            return base.GetHashCode();
        }
    }
}
