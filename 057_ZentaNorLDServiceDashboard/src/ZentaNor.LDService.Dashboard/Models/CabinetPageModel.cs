/*
 * Builds the view model for one cabinet's page. The base class supplies the cabinet list, and the
 * constructor picks the requested cabinet from it. If the cabinet uses the global filter, that
 * filter replaces its own. The constructor then copies statistics from the service monitor and the
 * 24-hour error count from the log service, computes the status display info, and creates a logs
 * table scoped to the cabinet id.
 */
using System.Collections.Generic;
using System.Linq;
using ZentaNor.LDService.Dashboard.Helpers;
using ZentaNor.LDService.Dashboard.Services;
using ZentaNor.LDService.Dashboard.Properties;

namespace ZentaNor.LDService.Dashboard.Models
{
    public class CabinetPageModel : BasePageModel
    {
        public CabinetPageModel(string cabinetId, IStorageService storageService,
            IServiceMonitor serviceMonitor, ISettingsService settingsService, ILogService logService, List<string> logLevelsList)
            : base(storageService)
        {
            // SingleOrDefault throws if two cabinets share the id.
            Cabinet = Cabinets.SingleOrDefault(c => c.Id == cabinetId);
            // An unknown id returns early, leaving Cabinet null and every statistic at its default
            // value.
            if (Cabinet == null) return;

            if (Cabinet.UseGlobalFilter)
            {
                // The cabinet's filter is overwritten here, so the page shows the global filter's
                // values rather than the cabinet's own.
                Cabinet.CustomFilter = settingsService.GetGlobalFilter();
            }

            var cabinetStatistic = serviceMonitor.GetCabinetStatistic(cabinetId);

            RestLatestSuccessCallDateTimeUtc = cabinetStatistic.RestLatestSuccessCallDateTimeUtc;
            RestLatestSuccessCallHost = cabinetStatistic.RestLatestSuccessCallHost;

            SyncErrorCountForLast24H = logService.GetCabinetSyncErrorCountForLast24H(cabinetId);

            StorageFileSize = cabinetStatistic.StorageFileSize;

            DocumentsSyncedForLast24H = cabinetStatistic.DocumentsSyncedForLast24H;

            DocumentsCount = cabinetStatistic.DocumentsCount;

            IsServicePaused = cabinetStatistic.IsServicePaused;

            // Must run after IsServicePaused is assigned, because that flag feeds the paused
            // status.
            CabinetSyncStatusDisplayInfo = Cabinet.GetCabinetSyncStatusDisplayInfo(IsServicePaused);

            IsCabinetCredentialsInvalidOrExpired = cabinetStatistic.IsCabinetCredentialsInvalidOrExpired;

            // The resume button gets a tooltip only when the credentials are invalid or expired;
            // otherwise the title is empty.
            ResumeButtonTitle = IsCabinetCredentialsInvalidOrExpired ? Resources.CredentialsIsInvalidOrExpiredForCabinetTitle : string.Empty;

            LogsTableModel = new LogsTableModel(logLevelsList, Cabinet.Id);
        }

        public CabinetModel Cabinet { get; }

        /// <summary>
        /// Reads the cabinet's filter, so Cabinet and its CustomFilter must both be non-null.
        /// </summary>
        public string DocumentVersioning => HtmlHelpers.GetDisplayValue(Cabinet.CustomFilter.DocumentVersioning);
        public string EmailVersioning => HtmlHelpers.GetDisplayValue(Cabinet.CustomFilter.EmailVersioning);

        public System.DateTime RestLatestSuccessCallDateTimeUtc { get; }
        public string RestLatestSuccessCallHost { get; }

        public long SyncErrorCountForLast24H { get; }

        public long StorageFileSize { get; }

        public long DocumentsSyncedForLast24H { get; }

        public long DocumentsCount { get; }

        public bool IsServicePaused { get; }

        public bool IsCabinetCredentialsInvalidOrExpired { get; }

        public string ResumeButtonTitle { get; }

        public LogsTableModel LogsTableModel { get; }

        public CabinetSyncStatusDisplayInfo CabinetSyncStatusDisplayInfo { get; }
    }
}
