/*
 * Generic consumer that receives an obtain-document worker result whose payload type must derive
 * from BaseObtainDocumentResult.
 */
using ZentaNor.Client.Common.Contracts.Infrastructure.ObtainDocument;
using ZentaNor.Client.Common.Contracts.Models.ObtainDocument;

namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface IObtainDocumentResultConsumer<TResult> where TResult : BaseObtainDocumentResult
    {
        void ProcessObtainResult(ObtainDocumentWorkerResult<TResult> result);
    }
}
