/*
 * Contract that answers a download request synchronously with a dynamic result.
 */
using ZentaNor.NdClick.Contracts.Models;

namespace ZentaNor.NdClick.Contracts.Interfaces.ModuleServices
{
    public interface IDownloadRequestsProcessor
    {
        dynamic DownloadDocument(DocumentDownloadRequest request);
    }
}
