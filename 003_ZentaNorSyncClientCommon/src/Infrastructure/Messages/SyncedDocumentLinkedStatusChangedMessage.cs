/*
 * Settable envelope id of a document paired with its linked flag.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.Messages
{
  public class SyncedDocumentLinkedStatusChangedMessage
  {
    public string DocumentEnvelopeId { get; set; }

    public bool IsLinked { get; set; }
  }
}
