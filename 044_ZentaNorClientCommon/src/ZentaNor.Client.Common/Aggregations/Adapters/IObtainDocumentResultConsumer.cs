/*
 * Receives an ObtainDocumentWorkerResult through one method and returns nothing to the caller.
 */
using ZentaNor.Client.Common.Infrastructure;

namespace ZentaNor.Client.Common.Interfaces
{
    public interface IObtainDocumentResultConsumer
    {
        void ProcessObtainResult(ObtainDocumentWorkerResult result);
    }
}
