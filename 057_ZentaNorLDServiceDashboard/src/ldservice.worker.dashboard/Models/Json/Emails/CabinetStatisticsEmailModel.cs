/*
 * One cabinet's entry in the statistics email: identity, document and error counts, sync job
 * times, pause state and precomputed CabinetSyncStatusDisplayInfo captions.
 */
using System;

namespace ZentaNor.LDService.Dashboard.Models
{
  public class CabinetStatisticsEmailModel
  {
    public string Id { get; set; }

    public string Name { get; set; }

    public long DocumentsCount { get; set; }

    public DateTime? SyncJobStartedUtc { get; set; }

    public DateTime? SyncJobFinishedUtc { get; set; }

    public long SyncErrorsCount { get; set; }

    public CabinetSyncStatusDisplayInfo CabinetSyncStatusDisplayInfo { get; set; }

    public long RunningJobsCount { get; set; }

    public bool IsSynchronizationPaused { get; set; }
  }
}
