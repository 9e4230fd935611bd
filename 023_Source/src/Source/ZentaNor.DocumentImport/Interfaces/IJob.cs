/*
 * One unit of queued import work, run asynchronously, returning a boolean outcome.
 */
using System.Threading.Tasks;
using ZentaNor.DocumentImport.Models;

namespace ZentaNor.DocumentImport.Interfaces
{
    internal interface IJob
    {
        Task<bool> ExecuteAsync(EnqueuedImportJobModel jobModel);
    }
}
