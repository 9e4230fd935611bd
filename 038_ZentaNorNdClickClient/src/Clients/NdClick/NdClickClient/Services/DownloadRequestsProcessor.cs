using System.Collections.Concurrent;
using System.Threading.Tasks;
using ZentaNor.NdClick.Contracts.Interfaces.ModuleServices;
using ZentaNor.NdClick.Contracts.Models;

namespace ZentaNor.NdClickClient.Services
{
    /// <summary>
    /// Downloads a document for the browser; a request for a document that is already being downloaded waits for that
    /// download and answers with its result.
    /// </summary>
    public class DownloadRequestsProcessor : IDownloadRequestsProcessor
    {
        private readonly IDocumentService documentService;
        private readonly ConcurrentDictionary<string, Task<dynamic>> downloads = new ConcurrentDictionary<string, Task<dynamic>>();

        public DownloadRequestsProcessor(IDocumentService documentService)
        {
            this.documentService = documentService;
        }

        public dynamic DownloadDocument(DocumentDownloadRequest request)
        {
            var key = request.ToString();
            var download = downloads.GetOrAdd(key, _ => documentService.DownloadAsync(request.DocumentId, request.DocumentNumber, request.Version, request.AttachmentId));
            try
            {
                return download.GetAwaiter().GetResult();
            }
            finally
            {
                downloads.TryRemove(key, out _);
            }
        }
    }
}
