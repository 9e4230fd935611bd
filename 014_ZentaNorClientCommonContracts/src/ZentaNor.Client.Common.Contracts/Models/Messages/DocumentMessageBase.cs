/*
 * Abstract base that adds a document's echo info and its cached ComDocumentInfo to the Office
 * document message fields.
 */
using ZentaNor.Client.Common.Contracts.Models.COM;

namespace ZentaNor.Client.Common.Contracts.Models.Messages
{
    public abstract class DocumentMessageBase : OfficeDocumentMessageBase
    {
        public DocumentEchoInfo DocumentEchoInfo { get; set; }

        public ComDocumentInfo CachedDocument { get; set; }
    }
}
