/*
 * Two cancellable cleanup steps: choosing how envelopes are removed for a cabinet, and removing
 * one document with a result to report.
 */
using System.Threading;
using System.Threading.Tasks;
using ZentaNor.DocumentImport.DAL.Models;
using ZentaNor.DocumentImport.Models;

namespace ZentaNor.DocumentImport.Interfaces
{
    internal interface IDocumentCleanupHelper
    {
        Task DetermineEnvelopeRemoveMethodAsync(
            string cabinetId,
            CancellationToken cancellationToken);

        Task<DocumentRemovalResult> RemoveDocumentAsync(
            FileSystemEntryEntity document,
            CancellationToken cancellationToken);
    }
}
