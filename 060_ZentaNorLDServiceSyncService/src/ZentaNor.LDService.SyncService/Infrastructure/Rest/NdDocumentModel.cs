using ZentaNor.Rest.Contracts.Models.V2;

namespace ZentaNor.LDService.SyncService.Infrastructure.Rest
{
    /// <summary>
    /// A document as the V2 document info call answers it.
    /// </summary>
    public class NdDocumentModel : DocumentModel
    {
    }
}
