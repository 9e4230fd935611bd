/*
 * Contract for uploading a list of suspicious activities as a document and returning that
 * document's information inside an operation result.
 */
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.SyncClient.Infrastructure.Models;

namespace ZentaNor.SyncClient.Infrastructure.AbstractEntity
{
    public interface ICircuitBreakerSuspiciousActivitiesUploader
    {
        OperationResult<NdDocumentInformation> UploadSuspiciousActivitiesDocument(
            SuspiciousActivityReactiveList suspiciousActivities);
    }
}
