/*
 * Holds a cabinet's settings, job counts and latest sync session, and derives the sync status
 * shown on the dashboard and in email. GetSynchronizationStatus picks one status from the flags in
 * priority order. Both public display-info methods pass that status to SyncStatusHelper, along
 * with the running job count, the combined pause flag and the session times. They differ only in
 * whether a pausing status is shown. CabinetSyncStatusModel carries the times and job counts of
 * one sync session.
 */
using System;
using ZentaNor.LDService.Common.Enums;
using ZentaNor.LDService.Common.Models;
using ZentaNor.LDService.Dashboard.Helpers;

namespace ZentaNor.LDService.Dashboard.Models
{
    public class CabinetModel
    {
        public string Id { get; set; }
        public string Name { get; set; }

        public string RepositoryId { get; set; }
        public string RepositoryName { get; set; }
        public bool IsRepositoryEnabled { get; set; }

        public bool IsSynchronizationPaused { get; set; }
        public bool IsDeleting { get; set; }
        public bool IsRemoved { get; set; }
        public CabinetSyncStatusModel CabinetSyncStatus { get; set; }

        public int CredentialsId { get; set; }

        public DateTime UpdatedUtc { get; set; }

        public string StorageLocation { get; set; }

        public FilterModel CustomFilter { get; set; }
        public bool UseGlobalFilter { get; set; }

        /// <summary>
        /// An empty or whitespace StorageLocation means the global storage location applies to this
        /// cabinet.
        /// </summary>
        public bool UseGlobalStorageLocation => string.IsNullOrWhiteSpace(StorageLocation);

        public long RunningJobsCount { get; set; }
        public int FailedJobsCount { get; set; }

        /// <summary>
        /// Checks run in priority order: deleting beats removed, and removed beats paused. A pause
        /// counts only once no jobs are running, so a paused cabinet with 2 running jobs reports
        /// InProcess. With no jobs but an unfinished session it also reports InProcess; otherwise
        /// it reports Running.
        /// </summary>
        private SynchronizationStatus GetSynchronizationStatus(bool isServicePaused)
        {
            if (IsDeleting)
                return SynchronizationStatus.Deleting;

            if (IsRemoved)
                return SynchronizationStatus.CabinetIsRemoved;

            if (RunningJobsCount == 0 && (isServicePaused || IsSynchronizationPaused))
                return SynchronizationStatus.Paused;

            if (RunningJobsCount > 0 || !IsSyncSessionClosed())
                return SynchronizationStatus.InProcess;

            return SynchronizationStatus.Running;
        }

        public CabinetSyncStatusDisplayInfo GetCabinetSyncStatusDisplayInfo(bool isServicePaused)
        {
            return GetCabinetSyncStatusDisplayInfo(isServicePaused, true);
        }

        public CabinetSyncStatusDisplayInfo GetCabinetSyncStatusDisplayInfoForEmail(bool isServicePaused)
        {
            return GetCabinetSyncStatusDisplayInfo(isServicePaused, false);
        }

        /// <summary>
        /// The pause flag passed on is true when either the cabinet or the whole service is paused.
        /// The email variant passes false for showPausingStatus.
        /// </summary>
        private CabinetSyncStatusDisplayInfo GetCabinetSyncStatusDisplayInfo(bool isServicePaused, bool showPausingStatus)
        {
            return SyncStatusHelper.CalculateDisplaySyncStatusCaptions(
                GetSynchronizationStatus(isServicePaused),
                RunningJobsCount,
                IsSynchronizationPaused | isServicePaused,
                CabinetSyncStatus?.SyncJobStartedUtc,
                CabinetSyncStatus?.SyncJobFinishedUtc,
                showPausingStatus);
        }

        /// <summary>
        /// A missing session record counts as closed. Otherwise the session stays open until
        /// SyncJobFinishedUtc has a value.
        /// </summary>
        private bool IsSyncSessionClosed()
        {
            if (CabinetSyncStatus != null)
                return CabinetSyncStatus.SyncJobFinishedUtc.HasValue;
            return true;
        }
    }

    public class CabinetSyncStatusModel
    {
        public long Id { get; set; }

        public string CabinetId { get; set; }

        public DateTime SyncJobStartedUtc { get; set; }

        /// <summary>
        /// Null while the session is open; IsSyncSessionClosed relies on this.
        /// </summary>
        public DateTime? SyncJobFinishedUtc { get; set; }

        public long SynchronizeDocumentJobsCount { get; set; }

        public long DeleteDocumentJobsCount { get; set; }

        public long PurgedDocumentJobsCount { get; set; }

        public DateTime UpdatedUtc { get; set; }
    }
}
