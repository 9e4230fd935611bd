/*
 * Service-wide data for the statistics email: document, storage, 24-hour sync and error totals,
 * document counts keyed per cabinet, cabinet entries, error logs, server time text and pause flag.
 */
using System.Collections.Generic;

namespace ZentaNor.LDService.Dashboard.Models
{
  public class ServiceStatisticsEmailModel
  {
    public string Url { get; set; }

    public long SyncErrorCountForLast24H { get; set; }

    public IDictionary<string, long> DocumentsCountByCabinet { get; set; }

    public long DocumentsCount { get; set; }

    public long StorageFileSize { get; set; }

    public long DocumentsSyncedForLast24H { get; set; }

    public IList<CabinetStatisticsEmailModel> Cabinets { get; set; }

    public IList<LogModel> ErrorLogs { get; set; }

    public string ServerTime { get; set; }

    public bool IsServicePaused { get; set; }
  }
}
