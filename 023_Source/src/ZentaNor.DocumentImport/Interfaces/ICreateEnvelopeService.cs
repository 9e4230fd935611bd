/*
 * Creates an envelope for one file-system entry and returns the resulting document information,
 * with cancellation supported.
 */
using System.Threading;
using System.Threading.Tasks;
using ZentaNor.DocumentImport.DAL.Models;
using ZentaNor.Rest.Contracts.Models.V1;

namespace ZentaNor.DocumentImport.Interfaces
{
    internal interface ICreateEnvelopeService
    {
        Task<NdDocumentInformation> CreateAsync(
            FileSystemEntryEntity entity,
            CancellationToken cancellationToken);
    }
}
