/*
 * Display captions for one cabinet's sync state, filled by
 * SyncStatusHelper.CalculateDisplaySyncStatusCaptions along with that status.
 */
using ZentaNor.LDService.Common.Enums;

namespace ZentaNor.LDService.Dashboard.Models
{
  public class CabinetSyncStatusDisplayInfo
  {
    public string SyncStatusMessage { get; set; }

    public string LabelForSyncDate { get; set; }

    public string SyncDateIso { get; set; }

    public SynchronizationStatus SynchronizationStatus { get; set; }
  }
}
