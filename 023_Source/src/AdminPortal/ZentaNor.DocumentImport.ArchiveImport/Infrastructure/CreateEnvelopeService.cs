/*
 * Creates the remote envelope for one imported file-system entry, as a folder, an email or a plain
 * document, then writes the new envelope and document ids back to storage. An entry that already
 * has an envelope returns null without any remote call. The destination is resolved first: a root
 * entry goes under its import session's destination, and a child goes under its parent folder's
 * envelope, so parents must be created before their children. The create step itself runs under a
 * one-slot semaphore, so only one envelope is created at a time across callers. Document and email
 * creation attach profile attributes taken from the import session.
 */
using EnsureThat;
using ZentaNor.DocumentImport.Configuration;
using ZentaNor.DocumentImport.Contracts.Interfaces;
using ZentaNor.DocumentImport.Contracts.Models;
using ZentaNor.DocumentImport.DAL.Models;
using ZentaNor.DocumentImport.Exceptions;
using ZentaNor.DocumentImport.Extensions;
using ZentaNor.DocumentImport.Interfaces;
using ZentaNor.Rest.Contracts.Models.V1;
using NLog;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ZentaNor.DocumentImport.Infrastructure
{
    /// <inheritdoc cref="ICreateEnvelopeService"/>
    /// <remarks>Create one envelope at a time, so concurrent operation cannot create separate nested envelope subtrees.</remarks>
    internal sealed partial class CreateEnvelopeService : ICreateEnvelopeService, IDisposable
    {
        private readonly IDocumentImportRestApiService restService = null;
        private readonly IDocumentImportStorageService storageService = null;
        private readonly ILogger logger = null;
        private readonly IEmailMetadataJsonSerializer emailMetadataJsonSerializer = null;
        private readonly LimitsAndRestrictionsConfiguration limitsAndRestrictionsConfiguration = null;
        /// <summary>
        /// One-slot semaphore that serialises the create step in CreateAsync. Dispose releases it,
        /// so waiting on it afterwards throws ObjectDisposedException.
        /// </summary>
        private readonly SemaphoreSlim syncObject = new SemaphoreSlim(1);

        public CreateEnvelopeService(
            IDocumentImportRestApiService restService,
            IDocumentImportStorageService storageService,
            ILogger logger,
            IEmailMetadataJsonSerializer emailMetadataJsonSerializer,
            LimitsAndRestrictionsConfiguration limitsAndRestrictionsConfiguration)
        {
            this.restService = Ensure.Any.IsNotNull(restService, nameof(restService));
            this.storageService = Ensure.Any.IsNotNull(storageService, nameof(storageService));
            this.logger = Ensure.Any.IsNotNull(logger, nameof(logger));
            this.emailMetadataJsonSerializer = Ensure.Any.IsNotNull(emailMetadataJsonSerializer, nameof(emailMetadataJsonSerializer));
            this.limitsAndRestrictionsConfiguration = Ensure.Any.IsNotNull(limitsAndRestrictionsConfiguration, nameof(limitsAndRestrictionsConfiguration));
        }

        /// <inheritdoc />
        public async Task<NdDocumentInformation> CreateAsync(FileSystemEntryEntity entity, CancellationToken cancellationToken)
        {
            Ensure.Any.IsNotNull(entity, nameof(entity));
            using var scope = ScopeContext.PushNestedState("Create Envelope");

            // Callers must handle a null result. In this case nothing is sent to the server and
            // storage is not updated.
            if (entity.HasEnvelope())
            {
                logger.Trace($"Envelope already created: {entity.EnvelopeId}.");
                return null;
            }

            // Folders use only the sanitized name, while files add the extension. For example,
            // sanitized name "report" with extension "pdf" gives "report.pdf".
            var envelopeName = entity.IsFolder ? entity.SanitizedName : $"{entity.SanitizedName}.{entity.Extension}";
            // This runs before the lock is taken. A parent that is not a folder, or has no
            // envelope yet, therefore throws without ever holding the semaphore.
            var envelopeDestinationId = await GetDestinationIdAsync(entity, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);

            // The wait honours the cancellation token. If it is cancelled here, the semaphore was
            // never taken and the finally block below is not reached, so nothing is wrongly
            // released.
            await syncObject
                .WaitAsync(cancellationToken)
                .ConfigureAwait(continueOnCapturedContext: false);

            try
            {
                logger.Trace("Sync lock acquired.");

                // Folder takes precedence: an entry marked as a folder always takes the folder
                // path. Among files, non-null email properties choose the email path, and
                // everything else is created as a plain document.
                var result = entity.IsFolder
                    ? await CreateOrGetFolderEnvelope(entity, envelopeName, envelopeDestinationId, cancellationToken).ConfigureAwait(continueOnCapturedContext: false)
                    : entity.EmailProperties != null
                        ? await CreateEmailEnvelope(entity, envelopeName, envelopeDestinationId, cancellationToken).ConfigureAwait(continueOnCapturedContext: false)
                        : await CreateDocumentEnvelope(entity, envelopeName, envelopeDestinationId, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);

                // This dereferences result.DocInfo, so whichever path was chosen must return a
                // result that carries DocInfo.
                logger.Debug($"Created envelope {envelopeName} under {envelopeDestinationId}: {result.DocInfo.Envelope}.");
                return result;
            }
            finally
            {
                // Releasing in finally means a failed remote call or storage update cannot leave
                // the semaphore held and block every later caller.
                syncObject.Release();
            }
        }

        /// <summary>
        /// Reads the import session only for its profile attributes; a missing session sends null
        /// attributes instead of failing. After the server creates the document, the returned ids
        /// are stored on the entity and IsEnvelopeCreated is set to true.
        /// </summary>
        private async Task<NdDocumentInformation> CreateDocumentEnvelope(FileSystemEntryEntity entity, string envelopeName, string envelopeDestinationId, CancellationToken cancellationToken)
        {
            var session = await storageService.GetSessionAsync(entity.UserId, entity.ImportSessionId, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);

            logger.Trace($"Creating document envelope under {envelopeDestinationId}.");

            var ndEnvelope = await restService.CreateDocumentAsync(
                attributes: GetAttributesForDocument(entity, session?.ProfileAttributes),
                allowImportToClosedAttributes: limitsAndRestrictionsConfiguration.AllowImportToClosedAttributes,
                name: envelopeName,
                destinationId: envelopeDestinationId,
                cancellationToken: cancellationToken).ConfigureAwait(continueOnCapturedContext: false);

            await UpdateEntityAsync(entity, ndEnvelope.DocInfo, true, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);

            return ndEnvelope;
        }

        /// <summary>
        /// Follows the same sequence as document creation. The difference is that the entry's email
        /// properties are converted to metadata and serialized to JSON for the email call.
        /// </summary>
        private async Task<NdDocumentInformation> CreateEmailEnvelope(FileSystemEntryEntity entity, string envelopeName, string envelopeDestinationId, CancellationToken cancellationToken)
        {
            var session = await storageService.GetSessionAsync(entity.UserId, entity.ImportSessionId, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);

            logger.Trace($"Creating email envelope under {envelopeDestinationId}.");

            var ndEnvelope = await restService.CreateEmailAsync(
                name: envelopeName,
                destinationId: envelopeDestinationId,
                attributes: GetAttributesForDocument(entity, session?.ProfileAttributes),
                allowImportToClosedAttributes: limitsAndRestrictionsConfiguration.AllowImportToClosedAttributes,
                emailMetadataJson: emailMetadataJsonSerializer.GetJsonString(entity.EmailProperties.ToEmailMetadata()),
                cancellationToken: cancellationToken).ConfigureAwait(continueOnCapturedContext: false);

            await UpdateEntityAsync(entity, ndEnvelope.DocInfo, true, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);

            return ndEnvelope;
        }

        /// <summary>
        /// An entry without a parent goes directly under its import session's destination. An entry
        /// with a parent goes under that parent's envelope. That parent must be a folder and must
        /// already have an envelope; otherwise the method logs an error and throws.
        /// </summary>
        private async Task<string> GetDestinationIdAsync(FileSystemEntryEntity entity, CancellationToken cancellationToken)
        {
            if (!entity.ParentId.HasValue)
            {
                var parentSession = await storageService.GetSessionAsync(entity.UserId, entity.ImportSessionId, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);

                return parentSession.DestinationId;
            }

            var parentEntity = await storageService.GetEntityAsync(entity.UserId, entity.ParentId.Value, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
            if (!parentEntity.IsFolder)
            {
                logger.Error($"Destination entity {parentEntity.Id} is not a container.");
                throw new EntityInvalidOperationException($"Destination entity {parentEntity.Id} is not a folder.");
            }

            if (!parentEntity.HasEnvelope())
            {
                logger.Error($"Destination entity {parentEntity.Id} does not have assigned Envelope Id.");
                throw new System.Exception($"Destination entity {parentEntity.Id} does not have assigned Envelope Id.");
            }

            return parentEntity.EnvelopeId;
        }

        /// <summary>
        /// For a folder entry, asks the REST service for an existing folder with this name under
        /// the destination. For any other entry it returns null without a remote call.
        /// </summary>
        private async Task<NdDocumentInformation> SearchFolderEnvelope(FileSystemEntryEntity entity, string envelopeName, string envelopeDestinationId, CancellationToken cancellationToken)
        {
            if (entity.IsFolder)
            {
                logger.Trace($"Searching for existing folder {envelopeName} under {envelopeDestinationId}.");
                return await restService.SearchExistingFolderByNameAsync(envelopeName, envelopeDestinationId, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
            }

            logger.Trace($"Folder search request does not found folder with name {envelopeName} in destination {envelopeDestinationId}.");
            return null;
        }

        /// <summary>
        /// Changes the passed entity in place before saving it. The caller's instance therefore
        /// carries the new envelope and document ids even if the storage update then throws.
        /// </summary>
        private async Task UpdateEntityAsync(FileSystemEntryEntity entity, NdDocumentStat ndDocumentStat, bool isEnvelopeCreated, CancellationToken cancellationToken)
        {
            entity.IsEnvelopeCreated = isEnvelopeCreated;
            entity.EnvelopeId = ndDocumentStat.Envelope;
            entity.DocumentId = ndDocumentStat.Id;

            await storageService.UpdateAsync(entity, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
            logger.Debug($"Set envelope {entity.EnvelopeId} for entry {entity.Id}.");
        }

        /// <summary>
        /// Keeps only attributes flagged to be sent to the server or to append the local path. A
        /// null session list gives null, and a list with no flagged attributes gives an empty list.
        /// </summary>
        private System.Collections.Generic.List<ProfileAttribute> GetAttributesForDocument(FileSystemEntryEntity entity, System.Collections.Generic.List<ProfileAttribute> importSessionAttributes)
        {
            if (importSessionAttributes == null)
            {
                return null;
            }

            var documentAttributes = new System.Collections.Generic.List<ProfileAttribute>();
            foreach (var attribute in importSessionAttributes)
            {
                if (attribute.SendToServer || attribute.AppendLocalPath)
                {
                    // The value is written onto the session's attribute objects themselves. The
                    // returned list holds those same instances, not copies.
                    attribute.Value = attribute.GetValueForDocumentAttribute(entity);
                    documentAttributes.Add(attribute);
                }
            }

            return documentAttributes;
        }

        /// <summary>
        /// Dispose disposes the semaphore, so no CreateAsync call may be waiting or started after
        /// this.
        /// </summary>
        public void Dispose() => syncObject.Dispose();
    }
}
