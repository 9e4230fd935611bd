using System.Threading;
using ZentaNor.Rest.Contracts.Models;

namespace ZentaNor.Rest.Contracts.Controllers.NdThread
{
    /// <summary>
    /// Document operations of the NdThread services. Preview falls back to a download URL when the
    /// document type has no preview.
    /// </summary>
    public interface IDocument
    {
        /// <summary>
        /// Gets the URL to preview the document.
        /// </summary>
        /// <param name="request">Request to get preview url.</param>
        /// <param name="token">The token.</param>
        /// <returns>
        /// OperationResult of Preview URL to view the document or url to download it if the document doesn't support the preview type.
        /// </returns>
        OperationResult<DocumentPreviewResponse> Preview(DocumentPreviewRequest request, CancellationToken token = default(CancellationToken));
    }
}
