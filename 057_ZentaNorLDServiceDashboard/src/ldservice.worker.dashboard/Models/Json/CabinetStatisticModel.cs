/*
 * Per-cabinet statistics covering the last successful REST call, stored file size, document
 * counts, and pause and credential-state flags.
 */
using System;

namespace ZentaNor.LDService.Dashboard.Models
{
  public class CabinetStatisticModel
  {
    public DateTime RestLatestSuccessCallDateTimeUtc { get; set; }

    public string RestLatestSuccessCallHost { get; set; }

    public long StorageFileSize { get; set; }

    public long DocumentsSyncedForLast24H { get; set; }

    public long DocumentsCount { get; set; }

    public bool IsServicePaused { get; set; }

    public bool IsCabinetCredentialsInvalidOrExpired { get; set; }
  }
}
