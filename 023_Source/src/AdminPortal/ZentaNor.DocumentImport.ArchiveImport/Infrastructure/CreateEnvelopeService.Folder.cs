/*
 * Resolves the folder envelope for an import entry by reusing a folder that SearchFolderEnvelope
 * finds under the destination, or else creating one through the REST service. In both cases the
 * entry is then updated with the folder's DocInfo before the folder is returned.
 */
using System.Threading;
using System.Threading.Tasks;
using ZentaNor.DocumentImport.DAL.Models;
using ZentaNor.Rest.Contracts.Models.V1;

namespace ZentaNor.DocumentImport.Infrastructure
{
    internal sealed partial class CreateEnvelopeService
    {
        /// <summary>
        /// Takes the folder of that name that already stands under the destination, else creates it.
        /// </summary>
        private async Task<NdDocumentInformation> CreateOrGetFolderEnvelope(FileSystemEntryEntity entity, string envelopeName, string envelopeDestinationId, CancellationToken cancellationToken)
        {
            // A non-null result short-circuits the method, so no second folder of the same name is
            // created under this destination.
            var existingFolder = await SearchFolderEnvelope(entity, envelopeName, envelopeDestinationId, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
            if (existingFolder != null)
            {
                // Passes false here, where the call after a creation passes true; the entry is
                // updated with the existing folder's DocInfo.
                await UpdateEntityAsync(entity, existingFolder.DocInfo, false, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
                return existingFolder;
            }

            logger.Trace($"Creating folder envelope under {envelopeDestinationId}.");

            var ndFolder = await restService.CreateFolderAsync(envelopeName, envelopeDestinationId, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);

            // The entry is updated only after the REST call returns, so a failed creation throws
            // before the entry changes.
            await UpdateEntityAsync(entity, ndFolder.DocInfo, true, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);

            return ndFolder;
        }
    }
}
