/*
 * The contract for the background job server: starting and restarting it, queueing statistics,
 * sync, notification and retention jobs, and disposing of it.
 */
using System;

namespace ZentaNor.LDService.Dashboard.Services
{
    public interface IJobServerService : IDisposable
    {
        void Start();
        void Restart();

        void EnqueueServiceStatisticsJob();

        void EnqueueCabinetsForSync();
        void EnqueueSynchronizeUsersAndGroupsJob();
        void EnqueueSynchronizeLookupTablesJob();
        void EnqueueEmailNotificationsJobs();
        void EnqueueOrRemoveServiceLogsRetentionJob();
        void EnqueueServiceSyncSessionsRetentionJob();
    }
}
