/*
 * Builds the home page view model from a service-wide snapshot. The base class supplies the
 * cabinets, the service monitor supplies statistics and status, and the log service gives the
 * 24-hour error count. The log service is also kept so the view can ask for each cabinet's error
 * count. The logs table model gets no cabinet id, so it is not tied to a single cabinet.
 */
using System.Collections.Generic;
using System.Linq;
using ZentaNor.LDService.Common.Enums;
using ZentaNor.LDService.Dashboard.Services;

namespace ZentaNor.LDService.Dashboard.Models
{
    public class HomePageModel : BasePageModel
    {
        private readonly ILogService logService;

        public HomePageModel(IStorageService storageService, IServiceMonitor serviceMonitor, ILogService logService, List<string> levelsList) : base(storageService)
        {
            this.logService = logService;

            SyncErrorCountForLast24H = logService.GetSyncErrorCountForLast24H();

            var serviceStatistic = serviceMonitor.GetServiceStatistic();

            RestLatestSuccessCallDateTimeUtc = serviceStatistic.RestLatestSuccessCallDateTimeUtc;
            RestLatestSuccessCallHost = serviceStatistic.RestLatestSuccessCallHost;

            DocumentsCountByCabinet = serviceStatistic.DocumentsCountByCabinet;
            // The total is the sum over all cabinets: {a: 10, b: 5} gives 15. The dictionary must
            // not be null.
            DocumentsCount = DocumentsCountByCabinet.Sum(pair => pair.Value);

            DocumentsSyncedForLast24H = serviceStatistic.DocumentsSyncedForLast24H;

            StorageFileSize = serviceStatistic.StorageFileSize;

            SynchronizationStatus = serviceStatistic.ServiceStatus;

            IsPaused = serviceStatistic.IsPaused;

            RunningJobsCount = serviceStatistic.RunningJobsCount;

            AllLogsTableModel = new LogsTableModel(levelsList, null);
        }

        public System.DateTime? GetLastSyncDateTimeUtc(CabinetModel cabinet)
        {
            // Prefers the session finish time and falls back to the start time while the session
            // is open. Returns null when the cabinet has no session record.
            return cabinet.CabinetSyncStatus?.SyncJobFinishedUtc ?? cabinet.CabinetSyncStatus?.SyncJobStartedUtc;
        }

        public long GetCabinetSyncErrorsCount(CabinetModel cabinet)
        {
            // Queries the log service on every call; nothing is cached.
            return logService.GetCabinetSyncErrorCountForLast24H(cabinet.Id);
        }

        public long SyncErrorCountForLast24H { get; }

        public IDictionary<string, long> DocumentsCountByCabinet { get; }

        public long DocumentsCount { get; }

        public long StorageFileSize { get; }

        public long DocumentsSyncedForLast24H { get; }

        public System.DateTime RestLatestSuccessCallDateTimeUtc { get; }
        public string RestLatestSuccessCallHost { get; }

        public SynchronizationStatus SynchronizationStatus { get; }

        public bool IsPaused { get; }

        public LogsTableModel AllLogsTableModel { get;}

        public long RunningJobsCount { get; }
    }
}
