/*
 * Immutable message carrying one string, the CSV file link, fixed at construction.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.Messages
{
  public class SuspiciousActivityCsvFileLoadedMessage
  {
    public SuspiciousActivityCsvFileLoadedMessage(string csvFileLink)
    {
      SuspiciousActivityCsvFileLink = csvFileLink;
    }

    public string SuspiciousActivityCsvFileLink { get; }
  }
}
