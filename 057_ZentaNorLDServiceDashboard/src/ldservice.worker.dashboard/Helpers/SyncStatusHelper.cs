/*
 * Turns a cabinet's synchronization status, pause flag and job timestamps into the label, date
 * caption, date and icon class the dashboard shows. Labels come from enum descriptions via
 * HtmlHelpers.GetDisplayValue, except a paused Running cabinet, which shows either a pausing text
 * with the queued job count or the plain Paused label. CalculateDisplaySyncStatusCaptions gathers
 * these into one CabinetSyncStatusDisplayInfo.
 */
using System;
using ZentaNor.LDService.Common;
using ZentaNor.LDService.Common.Enums;
using ZentaNor.LDService.Dashboard.Models;
using ZentaNor.LDService.Dashboard.Properties;

namespace ZentaNor.LDService.Dashboard.Helpers
{
  public static class SyncStatusHelper
  {
    /// <summary>
    /// A Running status with isPaused set gets the pausing resource text formatted with
    /// runningJobsCount; every other case uses the status description.
    /// </summary>
    public static string GetSyncStatusDisplayLabel(SynchronizationStatus synchronizationStatus, long runningJobsCount, bool isPaused)
    {
      switch (synchronizationStatus)
      {
        case SynchronizationStatus.Running:
          if (!isPaused)
          {
            return HtmlHelpers.GetDisplayValue(SynchronizationStatus.Running);
          }

          return string.Format(Resources.PausingWithQueuedItemsCountFormat, runningJobsCount);
        default:
          return HtmlHelpers.GetDisplayValue(synchronizationStatus);
      }
    }

    /// <summary>
    /// The showPausingStatus flag picks between the pausing-with-count label and the plain Paused
    /// label for a paused Running cabinet.
    /// </summary>
    public static CabinetSyncStatusDisplayInfo CalculateDisplaySyncStatusCaptions(SynchronizationStatus synchronizationStatus, long runningJobsCount, bool isPaused, DateTime? syncJobStartedUtc, DateTime? syncJobFinishedUtc, bool showPausingStatus = true)
    {
      CabinetSyncStatusDisplayInfo syncStatus = new CabinetSyncStatusDisplayInfo();
      syncStatus.SyncStatusMessage = showPausingStatus ? SyncStatusHelper.GetSyncStatusDisplayLabel(synchronizationStatus, runningJobsCount, isPaused) :
                                                         GetSyncStatusDisplayLabelWithPausedStateInsteadOfPausing(synchronizationStatus, runningJobsCount, isPaused);
      syncStatus.SynchronizationStatus = synchronizationStatus;
      switch (synchronizationStatus)
      {
        case SynchronizationStatus.NotStarted:
          syncStatus.LabelForSyncDate = Resources.LastSyncCaption;
          syncStatus.SyncDateIso = syncJobFinishedUtc.ToIsoString();
          break;
        case SynchronizationStatus.Deleting:
          syncStatus.LabelForSyncDate = string.Empty;
          syncStatus.SyncDateIso = string.Empty;
          break;
        case SynchronizationStatus.Running:
          syncStatus.LabelForSyncDate = Resources.SyncStartedCaption;
          syncStatus.SyncDateIso = syncJobStartedUtc.ToIsoString();
          break;
        // Paused and Removing show the last finish time when one exists, otherwise the start time,
        // e.g. a cabinet with no finish recorded shows when its sync started.
        case SynchronizationStatus.Paused:
        case SynchronizationStatus.Removing:
          if (syncJobFinishedUtc.HasValue)
          {
            syncStatus.LabelForSyncDate = Resources.LastSyncCaption;
            syncStatus.SyncDateIso = syncJobFinishedUtc.ToIsoString();
          }
          else
          {
            syncStatus.LabelForSyncDate = Resources.SyncStartedCaption;
            syncStatus.SyncDateIso = syncJobStartedUtc.ToIsoString();
          }

          break;
        // Any status outside the five handled above throws, so a new enum member needs its own
        // case here.
        default:
          throw new InvalidOperationException("Unexpected sync status.");
      }

      return syncStatus;
    }

    /// <summary>
    /// NotStarted alone lacks the large size class; Running and any unlisted status fall to the
    /// default, where isPaused swaps in the pause icon.
    /// </summary>
    public static string GetSyncStatusIconName(SynchronizationStatus synchronizationStatus, bool isPaused)
    {
      switch (synchronizationStatus)
      {
        case SynchronizationStatus.NotStarted:
          return "nd-icon-sync-scheduled";
        case SynchronizationStatus.Deleting:
          return "nd-icon-lg nd-icon-sync-deleting";
        case SynchronizationStatus.Removing:
          return "nd-icon-lg nd-icon-sync-removed";
        case SynchronizationStatus.Paused:
          return "nd-icon-lg nd-icon-sync-pause";
        default:
          if (isPaused)
          {
            return "nd-icon-lg nd-icon-sync-pause";
          }
          else
          {
            return "nd-icon-lg nd-icon-sync-running";
          }
      }
    }

    /// <summary>
    /// Like GetSyncStatusDisplayLabel, but a paused Running cabinet shows the Paused description;
    /// every other case is delegated with isPaused false, so runningJobsCount goes unused.
    /// </summary>
    private static string GetSyncStatusDisplayLabelWithPausedStateInsteadOfPausing(SynchronizationStatus synchronizationStatus, long runningJobsCount, bool isPaused)
    {
      switch (synchronizationStatus)
      {
        case SynchronizationStatus.Running:
          if (isPaused)
          {
            return HtmlHelpers.GetDisplayValue(SynchronizationStatus.Paused);
          }

          return SyncStatusHelper.GetSyncStatusDisplayLabel(synchronizationStatus, runningJobsCount, false);
        default:
          return SyncStatusHelper.GetSyncStatusDisplayLabel(synchronizationStatus, runningJobsCount, false);
      }
    }
  }
}
