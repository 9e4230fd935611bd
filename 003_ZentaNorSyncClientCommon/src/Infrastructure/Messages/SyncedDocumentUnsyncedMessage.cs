/*
 * Message naming one document by its envelope id, settable after construction.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.Messages
{
  public class SyncedDocumentUnsyncedMessage
  {
    public string DocumentEnvelopeId { get; set; }
  }
}
