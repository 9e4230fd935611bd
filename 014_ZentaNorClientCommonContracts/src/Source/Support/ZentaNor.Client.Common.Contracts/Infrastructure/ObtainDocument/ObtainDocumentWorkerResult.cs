/*
 * Pairs the processed request with its operation result. The result type is limited to subclasses
 * of BaseObtainDocumentResult.
 */
using ZentaNor.Client.Common.Contracts.Models.ObtainDocument;
using ZentaNor.Rest.Contracts.Models;

namespace ZentaNor.Client.Common.Contracts.Infrastructure.ObtainDocument
{
    public class ObtainDocumentWorkerResult<TResult> where TResult : BaseObtainDocumentResult
    {
        public ObtainDocumentWorkerRequest Request { get; set; }

        public OperationResult<TResult> DocumentResult { get; set; }
    }
}
