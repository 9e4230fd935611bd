namespace ZentaNor.DocumentImport.Jobs
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    using Configuration;

    using Contracts.Interfaces;

    using DAL.Models;

    using EnsureThat;

    using Exceptions;

    using Extensions;

    using Interfaces;

    using NLog;

    /// <summary>
    /// Represents the import folder job base.
    /// </summary>
    internal abstract class ImportFolderJobBase : ImportJobBase
    {
        private readonly ICreateEnvelopeService createEnvelopeService;

        /// <summary>
        /// Initializes a new instance of the <see cref="ImportFolderJobBase"/> class.
        /// </summary>
        /// <param name="jobsConfiguration">The jobs configuration.</param>
        /// <param name="storageService">The storage service.</param>
        /// <param name="createEnvelopeService">The create envelope service.</param>
        /// <param name="importManager">The import manager.</param>
        /// <param name="logger">The logger.</param>
        /// <param name="eventManager">The event manager.</param>
        protected ImportFolderJobBase(JobsConfiguration jobsConfiguration, IDocumentImportStorageService storageService, ICreateEnvelopeService createEnvelopeService, IImportManager importManager, ILogger logger, IDocumentImportEventManager eventManager)
            : base(jobsConfiguration, storageService, importManager, logger, eventManager)
        {
            // Fails at construction with an argument exception rather than on the first
            // CreateFolderAsync call.
            this.createEnvelopeService = Ensure.Any.IsNotNull(createEnvelopeService, nameof(createEnvelopeService));
        }

        /// <summary>
        /// Gets the name of the entity.
        /// </summary>
        protected override string EntityName => "folder";

        /// <summary>
        /// Gets the folder from the entity.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <returns>The folder.</returns>
        /// <exception cref="EntityInvalidOperationException">Entity {id} is not a folder.</exception>
        protected static FileSystemEntryEntity GetFolderFromEntity(IEntity entity)
        {
            // Direct cast: throws InvalidCastException for any other entity type, so callers check
            // the type first, as ExecuteAsync does.
            var folder = (FileSystemEntryEntity)entity;

            // A file entry of the right type is still rejected; only entries flagged as folders
            // pass.
            if (!folder.IsFolder)
            {
                throw new EntityInvalidOperationException($"Entity {folder.Id} is not a folder.");
            }

            return folder;
        }

        /// <summary>
        /// Gets the entity.
        /// </summary>
        /// <param name="userId">The user identifier.</param>
        /// <param name="entryId">The entry identifier.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The entity.</returns>
        protected override async Task<IEntity> GetEntityAsync(string userId, Guid entryId, CancellationToken cancellationToken)
        {
            return await StorageService.GetEntityAsync(userId, entryId, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Updates the entity.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>A task.</returns>
        protected override Task<bool> UpdateEntityAsync(IEntity entity, CancellationToken cancellationToken)
        {
            // Same cast assumption as GetFolderFromEntity; any other entity type throws
            // InvalidCastException here.
            return StorageService.UpdateAsync((FileSystemEntryEntity)entity, cancellationToken);
        }

        /// <summary>
        /// Creates the folder asynchronous.
        /// </summary>
        /// <param name="folder">The folder.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>A task.</returns>
        /// <exception cref="EntityAttributesValidationException">Invalid name: {folderModel.DocInfo.Name}.</exception>
        protected async Task CreateFolderAsync(FileSystemEntryEntity folder, CancellationToken cancellationToken)
        {
            // An existing envelope means creation already ran, so a repeated run does not create a
            // second one and skips the name check.
            if (folder.HasEnvelope())
            {
                return;
            }

            var folderModel = await this.createEnvelopeService.CreateAsync(folder, cancellationToken).ConfigureAwait(false);

            // The comparison is ordinal and case-sensitive, so a name differing only in case or
            // whitespace from SanitizedName still fails.
            if (!string.Equals(folderModel.DocInfo.Name, folder.SanitizedName))
            {
                // The error records the expected sanitized name and the name actually returned.
                throw new EntityAttributesValidationException(new ValidationError(nameof(folder.SanitizedName), folder.SanitizedName, folderModel.DocInfo.Name, Enumerations.ValidationErrorType.InvalidName));
            }
        }
    }
}
