/*
 * Imports one file entry. Folders are rejected, and entries that CanImport refuses return
 * unchanged. Otherwise the entry is marked StartedUpload, and then, inside the scope from
 * PreventDocumentFromChangingContent, the job reads the file properties, creates the envelope,
 * uploads the content through a multipart uploader that reports progress, and runs every validator
 * on the server's result. Any failure is thrown out of ExecuteAsync. Only a clean upload and
 * validation reach the Completed state, clear the manual retry flag and raise the completion
 * event.
 */
namespace ZentaNor.DocumentImport.Jobs
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    using Configuration;

    using Contracts.EventArgs;
    using Contracts.Interfaces;

    using DAL.Models;
    using DAL.Models.Enumerations;

    using DocumentUploader.Contracts.Interfaces;

    using EnsureThat;

    using Exceptions;

    using Extensions;

    using Infrastructure;

    using Interfaces;

    using Models;

    using NLog;

    using Rest.Contracts.Enums.V2;
    using Rest.Contracts.Models.V2;

    /// <summary>
    /// Represents the import document job: creates the document envelope, uploads the content in parts and
    /// validates the document the server made against the local file.
    /// </summary>
    internal class ImportDocumentJob : ImportJobBase
    {
        /// <summary>
        /// Passed to the uploader as the version number, because the envelope was created just
        /// before the upload by createEnvelopeService.
        /// </summary>
        private const int NewEnvelopeVersion = 1;

        private readonly ICreateEnvelopeService createEnvelopeService;
        private readonly IMultipartDocumentUploaderFactory uploaderFactory;
        private readonly IDocumentUploaderRestApiService uploaderRestApiService;
        private readonly IFileSystemOperationWrapper fileSystemOperationWrapper;
        private readonly IFileSystemEntryEntityHelper fileSystemEntryEntityHelper;
        /// <summary>
        /// Every validator runs on each successful upload and their errors are concatenated; an
        /// empty sequence means no validation is done at all.
        /// </summary>
        private readonly IEnumerable<IDocumentValidator> validators;

        public ImportDocumentJob(
            JobsConfiguration jobsConfiguration,
            IDocumentImportStorageService storageService,
            IImportManager importManager,
            ICreateEnvelopeService createEnvelopeService,
            IMultipartDocumentUploaderFactory uploaderFactory,
            IDocumentUploaderRestApiService uploaderRestApiService,
            IFileSystemOperationWrapper fileSystemOperationWrapper,
            IFileSystemEntryEntityHelper fileSystemEntryEntityHelper,
            IEnumerable<IDocumentValidator> validators,
            ILogger logger,
            IDocumentImportEventManager eventManager)
            : base(jobsConfiguration, storageService, importManager, logger, eventManager)
        {
            // Ensure.Any.IsNotNull throws for a null dependency, so a missing registration fails
            // when the job is constructed rather than partway through an import.
            this.createEnvelopeService = Ensure.Any.IsNotNull(createEnvelopeService, nameof(createEnvelopeService));
            this.uploaderFactory = Ensure.Any.IsNotNull(uploaderFactory, nameof(uploaderFactory));
            this.uploaderRestApiService = Ensure.Any.IsNotNull(uploaderRestApiService, nameof(uploaderRestApiService));
            this.fileSystemOperationWrapper = Ensure.Any.IsNotNull(fileSystemOperationWrapper, nameof(fileSystemOperationWrapper));
            this.fileSystemEntryEntityHelper = Ensure.Any.IsNotNull(fileSystemEntryEntityHelper, nameof(fileSystemEntryEntityHelper));
            this.validators = Ensure.Any.IsNotNull(validators, nameof(validators));
        }

        protected override string EntityName => "document";

        protected override async Task<IEntity> GetEntityAsync(string userId, Guid entryId, CancellationToken cancellationToken)
        {
            return await StorageService.GetEntityAsync(userId, entryId, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// The cast expects the FileSystemEntryEntity that GetEntityAsync returned; any other
        /// IEntity throws InvalidCastException here.
        /// </summary>
        protected override Task<bool> UpdateEntityAsync(IEntity entity, CancellationToken cancellationToken)
        {
            return StorageService.UpdateAsync((FileSystemEntryEntity)entity, cancellationToken);
        }

        protected override async Task ExecuteAsync(IEntity entity, EnqueuedImportJobModel jobModel, JobCancellationContext cancellationContext)
        {
            var document = (FileSystemEntryEntity)entity;

            // A folder throws rather than returns, so it surfaces as an error instead of being
            // passed over quietly like a completed entry.
            if (document.IsFolder)
            {
                throw new EntityInvalidOperationException($"Entity {document.Id} is a folder.");
            }

            // An entry that CanImport refuses returns without a state change, an event or any file
            // access, so running the job again on it does nothing.
            if (!document.CanImport())
            {
                Logger.Trace($"Document {document.Id} is in completed state: {document.State}.");
                return;
            }

            // Set before any file or network work, so when a later step throws, StartedUpload is
            // the last state this method assigned.
            SetState(document, ImportEntryState.StartedUpload);

            // Property reading, envelope creation, upload and validation all run inside this
            // scope, and it is disposed only after the uploader is.
            using (this.fileSystemEntryEntityHelper.PreventDocumentFromChangingContent(document.Path))
            {
                document.FileProperties = this.fileSystemEntryEntityHelper.GetFileProperties(document.Path, true);
                // Keeps the stored size when the file properties report no length (null), so
                // TotalSize below never comes from a missing value.
                document.Size = document.FileProperties.Length ?? document.Size;

                // Runs before the uploader is created, since the uploader is handed
                // document.EnvelopeId.
                await this.createEnvelopeService.CreateAsync(document, cancellationContext.Token).ConfigureAwait(false);

                // For an e-mail entry (EmailProperties set), ModifiedDate is its SentDate when
                // present and Options is PreserveEmail. For a plain file, ModifiedDate is
                // LastWriteTimeUtc and Options is None. An e-mail with no SentDate still gets
                // PreserveEmail but falls back to LastWriteTimeUtc.
                var uploadArguments = new InitiateMultipartUploadArguments
                {
                    TotalSize = document.Size,
                    Extension = document.Extension,
                    CreatedDate = document.FileProperties.CreationTimeUtc,
                    ModifiedDate = document.EmailProperties?.SentDate ?? document.FileProperties.LastWriteTimeUtc,
                    Options = document.EmailProperties != null ? MultipartUploadOptions.PreserveEmail : MultipartUploadOptions.None,
                    Action = MultipartUploadAction.Upload.ToString()
                };

                // The uploader lives for one upload and its validation; the import session id is
                // passed as text.
                using (var uploader = this.uploaderFactory.CreateUploader(
                           this.uploaderRestApiService,
                           new DocumentUploaderContentProvider(document, this.fileSystemOperationWrapper),
                           document.EnvelopeId,
                           NewEnvelopeVersion,
                           null,
                           document.UserId,
                           uploadArguments,
                           document.ImportSessionId.ToString()))
                {
                    // Each progress report goes through RaiseProgress, which turns 100 percent or
                    // more into a finalizing event instead of a progress event.
                    uploader.UploadProgressChanged += (sender, args) => this.RaiseProgress(document, args.ProgressPercentage);

                    var result = await uploader.Upload(cancellationContext.Token).ConfigureAwait(false);
                    // A failed upload throws with the result's text, so the validators only ever
                    // see a successful result.
                    if (!result.IsSuccessful)
                    {
                        throw new InvalidOperationException($"Upload of document {document.Id} failed: {result}");
                    }

                    // Errors from all validators are collected before deciding; any single error
                    // fails the import before the entry becomes Completed.
                    var validationErrors = this.validators.SelectMany(validator => validator.Validate(result.Result, document)).ToList();
                    if (validationErrors.Any())
                    {
                        throw new EntityAttributesValidationException(validationErrors);
                    }
                }
            }

            // Reached only after the upload and validation succeed, so the manual retry flag is
            // cleared only on success.
            SetState(document, ImportEntryState.Completed);
            document.ManualRetryInfo.RescheduleManualRetry = false;

            EventManager.RaiseDocumentProcessingCompleted(new DocumentProcessingCompletedEventArgs
            {
                ItemId = document.Id,
                ItemSize = document.Size
            });
        }

        /// <summary>
        /// Maps the uploader's percentage to events. A value of 100 or more raises a finalizing
        /// event each time it is reported, and lower values raise a progress event.
        /// </summary>
        private void RaiseProgress(FileSystemEntryEntity document, decimal progressPercentage)
        {
            if (progressPercentage >= 100)
            {
                EventManager.RaiseDocumentMultipartUploadFinalizing(new DocumentMultipartUploadFinalizingEventArgs
                {
                    ItemId = document.Id,
                    ItemSize = document.Size
                });

                return;
            }

            // The cast truncates toward zero, so 99.7 is reported as 99, and 100 can never appear
            // here because the branch above returns first.
            EventManager.RaiseDocumentUploadProgressChanged(new DocumentUploadProgressChangedEventArgs
            {
                ItemId = document.Id,
                ItemSize = document.Size,
                ProgressPercentage = (int)progressPercentage
            });
        }
    }
}
