// ReSharper disable InconsistentNaming
namespace ZentaNor.SyncClient.Common.Infrastructure.Models
{
  using System;
  using Syncing.FileSystemListener.Models;

  /// <summary>
  /// Describes one file system change by its type and relative path, with two UTC timestamps; every
  /// instance gets a new GUID string as Id.
  /// </summary>
  public class FileSystemOperation
  {
    public FileSystemOperation()
    {
      Id = Guid.NewGuid().ToString();
    }


    /// <summary>
    /// Chains to the parameterless constructor, so this overload also receives a fresh Id before
    /// its fields are set.
    /// </summary>
    public FileSystemOperation(FileSystemChangeType operationType, string operationRelativePath, DateTime operationExpirationDateTimeUtc, DateTime waitingTimeForDuplicateActionDateDateTimeUtc) : this()
    {
      Type = operationType;
      RelativePath = operationRelativePath;
      ExpirationDateTimeUtc = operationExpirationDateTimeUtc;
      WaitingTimeForDuplicateActionDateDateTimeUtc = waitingTimeForDuplicateActionDateDateTimeUtc;
    }

    /// <summary>
    /// Settable, so a caller can replace the generated GUID.
    /// </summary>
    public string Id { get; set; }

    public FileSystemChangeType Type { get; set; }

    public string RelativePath { get; set; }

    public DateTime ExpirationDateTimeUtc { get; set; }

    public DateTime WaitingTimeForDuplicateActionDateDateTimeUtc { get; set; }
  }
}
