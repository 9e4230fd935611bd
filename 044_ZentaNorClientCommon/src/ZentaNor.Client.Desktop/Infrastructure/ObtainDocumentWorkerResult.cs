/*
 * Pairs a worker request with the operation result of obtaining its document, so a result can be
 * matched back to its request.
 */
using ZentaNor.Client.Common.Models;
using ZentaNor.Rest.Client;

namespace ZentaNor.Client.Common.Infrastructure
{
    public class ObtainDocumentWorkerResult
    {
        public ObtainDocumentWorkerRequest Request { get; set; }
        public OperationResult<ObtainDocumentResult> DocumentResult;
    }
}
