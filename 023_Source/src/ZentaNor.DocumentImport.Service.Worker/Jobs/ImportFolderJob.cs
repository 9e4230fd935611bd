namespace ZentaNor.DocumentImport.Jobs
{
    using System.Collections.Generic;
    using System.Threading.Tasks;

    using Configuration;

    using Contracts.Interfaces;

    using DAL.Models;
    using DAL.Models.Enumerations;

    using EnsureThat;

    using Extensions;

    using Interfaces;

    using Models;

    using NLog;

    /// <summary>
    /// Represents the import folder job.
    /// </summary>
    internal class ImportFolderJob : ImportFolderJobBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ImportFolderJob"/> class.
        /// </summary>
        /// <param name="jobsConfiguration">The jobs configuration.</param>
        /// <param name="storageService">The storage service.</param>
        /// <param name="importManager">The import manager.</param>
        /// <param name="createEnvelopeService">The create envelope service.</param>
        /// <param name="logger">The logger.</param>
        /// <param name="eventManager">The event manager.</param>
        public ImportFolderJob(
            JobsConfiguration jobsConfiguration,
            IDocumentImportStorageService storageService,
            IImportManager importManager,
            ICreateEnvelopeService createEnvelopeService,
            ILogger logger,
            IDocumentImportEventManager eventManager)
            : base(jobsConfiguration, storageService, createEnvelopeService, importManager, logger, eventManager)
        {
        }

        /// <summary>
        /// Executes the job.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <param name="jobModel">The job model.</param>
        /// <param name="cancellationContext">The cancellation context.</param>
        /// <returns>A task.</returns>
        protected override async Task ExecuteAsync(IEntity entity, EnqueuedImportJobModel jobModel, JobCancellationContext cancellationContext)
        {
            // Guarantees the cast in GetFolderFromEntity cannot throw InvalidCastException;
            // non-folder entries are still rejected there.
            Ensure.Type.IsOfType(entity, typeof(FileSystemEntryEntity), nameof(entity));

            var folder = GetFolderFromEntity(entity);

            // A folder already in a completed state is left untouched, so running the job again
            // for it is a no-op.
            if (folder.IsImportCompleted())
            {
                Logger.Trace($"Folder {folder.Id} is in completed state: {folder.State}.");

                return;
            }

            // The state is set before the folder is created, so it is already StartedUpload if
            // creation throws.
            SetState(folder, ImportEntryState.StartedUpload);

            await CreateFolderAsync(folder, cancellationContext.Token).ConfigureAwait(false);

            // Only direct children of this folder within the same user and import session are
            // loaded, not deeper descendants.
            IEnumerable<FileSystemEntryEntity> children = await StorageService.GetSessionEntitiesAsync(
                               folder.UserId,
                               folder.ImportSessionId,
                               e => e.ParentId == folder.Id,
                               cancellationContext.Token).ConfigureAwait(false);

            // Zero enqueued children means the folder is empty; it is marked completed here,
            // otherwise it stays in StartedUpload.
            if (EnqueueEntities(children, cancellationContext) == 0)
            {
                SetState(folder, ImportEntryState.Completed);
            }
        }
    }
}
