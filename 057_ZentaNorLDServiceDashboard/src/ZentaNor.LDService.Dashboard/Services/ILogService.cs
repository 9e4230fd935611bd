/*
 * The contract for reading logs, filtered by text and level and paged by start index and count,
 * for all cabinets or for one. It includes matching count methods for the totals and 24-hour sync
 * error counts.
 */
using System.Collections.Generic;
using System.Linq;
using ZentaNor.LDService.Dashboard.Models;

namespace ZentaNor.LDService.Dashboard.Services
{
    public interface ILogService
    {
        IList<LogModel> GetLogs(int from, int count, string textFilter, List<string> logLevels);
        IList<LogModel> GetLogsForStatisticsEmail();
        IList<LogModel> GetCabinetLogs(string cabinetId, int from, int count, string textFilter, List<string> logLevels);
        long Count(string textFilter, List<string> logLevels);
        long CabinetCount(string cabinetId, string textFilter, List<string> logLevels);

        long GetSyncErrorCountForLast24H();
        long GetCabinetSyncErrorCountForLast24H(string cabinetId);
        List<string> DashboardLogLevels { get;}
    }
}
