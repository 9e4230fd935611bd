/*
 * Drives one resumable multipart upload. Upload takes the per-source lock and then, on a pool
 * thread, either resumes a matching stored upload that is not yet Successful or checksums the
 * whole content, opens the upload on the server and stores it with its parts. The parts not yet
 * Successful are then read, checksummed and sent through the parallel executor; each part saves
 * its own status and adds to the shared uploadedBytes for progress events. If any part fails, the
 * upload is stored as Failed and is found again on the next call. Otherwise the server is asked to
 * complete it with every part's checksum, and the stored status follows that answer.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ZentaNor.Checksum.Interfaces;
using ZentaNor.DocumentUploader.Contracts.Enumerations;
using ZentaNor.DocumentUploader.Contracts.Interfaces;
using ZentaNor.DocumentUploader.Contracts.Models;
using ZentaNor.DocumentUploader.DAL.Models;
using ZentaNor.DocumentUploader.DAL.Models.Enumerations;
using ZentaNor.DocumentUploader.Helpers;
using ZentaNor.DocumentUploader.Interfaces;
using ZentaNor.DocumentUploader.ParallelExecutor;
using ZentaNor.Logger;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V2;

namespace ZentaNor.DocumentUploader
{
    /// <summary>
    /// Uploads one content to a document version in parts. The upload and its parts are kept in the storage, so an
    /// upload that did not finish goes on with the parts not sent yet when the same content is uploaded again;
    /// the caller removes the kept uploads by their cleanup key when it is done with them.
    /// </summary>
    public sealed class MultipartDocumentUploader : IMultipartDocumentUploader
    {
        private readonly IDocumentUploaderRestApiService restApiService;
        private readonly IDocumentUploaderContentProvider contentProvider;
        private readonly string documentId;
        /// <summary>
        /// Null for a new-version upload; it is part of the key that finds an unfinished upload, so
        /// new-version uploads match one another on null.
        /// </summary>
        private readonly int? versionNumber;
        private readonly bool createNewVersion;
        private readonly DateTime? ifUnmodifiedSince;
        private readonly string userId;
        private readonly InitiateMultipartUploadArguments uploadArguments;
        /// <summary>
        /// Stored on the upload so the caller can later remove the kept uploads by it; it plays no
        /// part in finding an unfinished upload.
        /// </summary>
        private readonly string cleanupKey;
        private readonly IDocumentUploaderStorageService storageService;
        private readonly IDocumentUploaderConfiguration configuration;
        /// <summary>
        /// Depending on the factory, this may be the same executor as other uploaders', so their
        /// parts compete for the same slots.
        /// </summary>
        private readonly IParallelExecutor parallelExecutor;
        private readonly IPartitionHelper partitionHelper;
        private readonly IUploadLockManager uploadLockManager;
        private readonly IChecksumProvider checksumProvider;
        private readonly ILogger logger;
        /// <summary>
        /// Bytes of Successful parts so far. It is set from storage at the start of each run and
        /// then added to from several part threads at once, so it changes only through
        /// Interlocked.Add.
        /// </summary>
        private long uploadedBytes;

        public MultipartDocumentUploader(IDocumentUploaderRestApiService restApiService,
                                         IDocumentUploaderContentProvider contentProvider,
                                         string documentId,
                                         int? versionNumber,
                                         bool createNewVersion,
                                         DateTime? ifUnmodifiedSince,
                                         string userId,
                                         InitiateMultipartUploadArguments uploadArguments,
                                         string cleanupKey,
                                         IDocumentUploaderStorageService storageService,
                                         IDocumentUploaderConfiguration configuration,
                                         IParallelExecutor parallelExecutor,
                                         IPartitionHelper partitionHelper,
                                         IUploadLockManager uploadLockManager,
                                         IChecksumProvider checksumProvider,
                                         ILogger logger)
        {
            this.restApiService = restApiService;
            this.contentProvider = contentProvider;
            this.documentId = documentId;
            this.versionNumber = versionNumber;
            this.createNewVersion = createNewVersion;
            this.ifUnmodifiedSince = ifUnmodifiedSince;
            this.userId = userId;
            this.uploadArguments = uploadArguments;
            this.cleanupKey = cleanupKey;
            this.storageService = storageService;
            this.configuration = configuration;
            this.parallelExecutor = parallelExecutor;
            this.partitionHelper = partitionHelper;
            this.uploadLockManager = uploadLockManager;
            this.checksumProvider = checksumProvider;
            this.logger = logger;
        }

        public event EventHandler<UploadProgressChangedEventArgs> UploadProgressChanged;
        public event EventHandler<UploadFinishedEventArgs> UploadFinished;
        public event EventHandler<ChecksumCalculatedEventArgs> ChecksumCalculated;

        public async Task<OperationResult<DocumentModel>> Upload(CancellationToken cancellationToken)
        {
            // The lock serializes uploads of the same content source, also across uploaders that
            // share the lock manager; the using block releases it on an exception too.
            using (await uploadLockManager.LockAsync(contentProvider.SourceId, cancellationToken).ConfigureAwait(false))
            {
                // UploadContent blocks on storage, REST calls and the parallel executor, so it
                // runs on a pool thread; an exception from it, such as a cancellation or content
                // that ends too early, leaves this method without raising UploadFinished.
                var result = await Task.Run(() => UploadContent(cancellationToken), cancellationToken).ConfigureAwait(false);

                logger.Debug($"Upload of {contentProvider.SourceId} to {documentId} finished: {result}.");
                // Raised before the lock is released; the event only tells Success or Failure, and
                // the details are in the returned result.
                UploadFinished?.Invoke(this, new UploadFinishedEventArgs { UploadResult = result.IsSuccessful ? UploadResult.Success : UploadResult.Failure });
                return result;
            }
        }

        public void Dispose()
        {
            // Disposing drops the event subscribers and nothing more; the injected services are
            // left as they are.
            UploadProgressChanged = null;
            UploadFinished = null;
            ChecksumCalculated = null;
        }

        private OperationResult<DocumentModel> UploadContent(CancellationToken cancellationToken)
        {
            // Resuming skips the checksum pass over the whole content and reuses the stored part
            // layout.
            var upload = FindUnfinishedUpload();
            if (upload == null)
            {
                var initiated = InitiateUpload(cancellationToken);
                if (!initiated.IsSuccessful)
                {
                    // Nothing was stored yet, so a later call starts from scratch.
                    return initiated.ToEmptyResult<DocumentModel>();
                }

                upload = initiated.Result;
            }
            else
            {
                logger.Debug($"Resuming upload {upload.Id} of {contentProvider.SourceId}.");
            }

            // For a resumed upload this reports the checksum stored at initiation, without reading
            // the content again.
            ChecksumCalculated?.Invoke(this, new ChecksumCalculatedEventArgs(configuration.ChecksumAlgorithm, configuration.ChecksumOutputFormat, upload.Checksum));

            // Ordered by part number so the completion list below goes out in part order.
            var parts = storageService.GetUploadParts(upload.Id).OrderBy(part => part.PartNumber).ToList();
            // Progress restarts where an earlier run stopped: if the 4-byte parts 1 and 2 of a
            // 10-byte content were Successful, this is 8, and sending the 2-byte part 3 reports
            // 100.
            uploadedBytes = parts.Where(part => part.Status == PartStatus.Successful).Sum(part => part.Size);

            // Every part that is not Successful runs, including ones that failed before; the
            // results come back in the order of this filtered list.
            var partResults = parallelExecutor.Execute(
                parts.Where(part => part.Status != PartStatus.Successful)
                     .Select(part => (Func<OperationResult>)(() => UploadPart(upload, part, parts.Count, cancellationToken)))
                     .ToList(),
                cancellationToken);

            // The first failure in part order decides the returned error; the other parts still
            // ran and kept their own statuses.
            var failedPart = partResults.FirstOrDefault(result => !result.IsSuccessful);
            if (failedPart != null)
            {
                // Failed is not Successful, so FindUnfinishedUpload picks this upload up again on
                // the next call.
                SetStatus(upload, UploadStatus.Failed);
                return failedPart.ToEmptyResult<DocumentModel>();
            }

            // The list covers all parts, also those sent in earlier runs, whose checksums come
            // from storage.
            var completed = restApiService.CompleteMultipartUpload(
                upload.Id,
                parts.Select(part => new FinalizeUploadPartChecksumModel { PartNum = part.PartNumber, Checksum = part.Checksum }).ToList(),
                null,
                upload.Checksum,
                cancellationToken);

            // A refused completion also leaves the upload resumable as Failed; its parts all stay
            // Successful, so the next run goes straight to completion.
            SetStatus(upload, completed.IsSuccessful ? UploadStatus.Successful : UploadStatus.Failed);
            return completed;
        }

        private UploadEntity FindUnfinishedUpload()
        {
            // The values are read into locals once, so the predicate below compares plain values.
            var sourceId = contentProvider.SourceId;
            var contentId = contentProvider.ContentId;
            var algorithm = configuration.ChecksumAlgorithm.ToString();

            // The content checksum, the cleanup key and createNewVersion take no part in the
            // match; the first match from storage is used.
            return storageService.GetUploadEntity(upload => upload.ContentSourceId == sourceId
                                                            && upload.ContentId == contentId
                                                            && upload.DocumentId == documentId
                                                            && upload.VersionNumber == versionNumber
                                                            && upload.UserId == userId
                                                            && upload.ChecksumAlgorithm == algorithm
                                                            && upload.Status != UploadStatus.Successful)
                                 .FirstOrDefault();
        }

        private OperationResult<UploadEntity> InitiateUpload(CancellationToken cancellationToken)
        {
            string checksum;
            // The whole content is read once here for its checksum, before the server knows of the
            // upload, so a failure to open the upload stores nothing.
            using (var stream = contentProvider.GetContentStream())
            {
                checksum = checksumProvider.GetChecksum(stream, configuration.ChecksumAlgorithm, configuration.ChecksumOutputFormat, cancellationToken);
            }

            var initiated = restApiService.InitiateMultipartUpload(documentId, versionNumber, ifUnmodifiedSince, uploadArguments, configuration.ChecksumAlgorithm.ToString(), cancellationToken);
            if (!initiated.IsSuccessful)
            {
                return initiated.ToEmptyResult<UploadEntity>();
            }

            var upload = new UploadEntity
            {
                Id = initiated.Result,
                ContentSourceId = contentProvider.SourceId,
                ContentId = contentProvider.ContentId,
                ChecksumAlgorithm = configuration.ChecksumAlgorithm.ToString(),
                ChecksumOutputStringFormat = configuration.ChecksumOutputFormat.ToString(),
                Checksum = checksum,
                UserId = userId,
                DocumentId = documentId,
                VersionNumber = versionNumber,
                CreateNewVersion = createNewVersion,
                Status = UploadStatus.InProgress,
                CleanupKey = cleanupKey
            };
            // Part numbers start at 1 and follow the offsets: a 10-byte content with PartSize 4
            // becomes parts 1 to 3 of 4, 4 and 2 bytes. A part's checksum is not set here;
            // UploadPart fills it.
            var parts = partitionHelper.GetPartitions(contentProvider.Length, configuration.PartSize)
                                       .Select((partition, index) => new PartEntity
                                       {
                                           Id = Guid.NewGuid(),
                                           UploadId = upload.Id,
                                           PartNumber = index + 1,
                                           Offset = partition.Offset,
                                           Size = partition.Size,
                                           ChecksumAlgorithm = upload.ChecksumAlgorithm,
                                           Status = PartStatus.New
                                       })
                                       .ToList();
            upload.PartsCount = parts.Count;

            // From here on, FindUnfinishedUpload can find and resume this upload.
            storageService.AddOrUpdate(upload);
            storageService.AddParts(parts);
            logger.Debug($"Upload {upload.Id} of {contentProvider.SourceId} to {documentId} initiated in {parts.Count} parts.");
            return OperationResult.Successful(upload);
        }

        private OperationResult UploadPart(UploadEntity upload, PartEntity part, int partsCount, CancellationToken cancellationToken)
        {
            // If reading throws, the exception leaves before the part's status is touched, so its
            // stored status stays as it was.
            var content = ReadPart(part);
            using (var partStream = new MemoryStream(content))
            {
                // The part checksum is computed from the bytes actually sent, on every attempt,
                // and is saved with the part below.
                part.Checksum = checksumProvider.GetChecksum(partStream, configuration.ChecksumAlgorithm, configuration.ChecksumOutputFormat, cancellationToken);
            }

            // The factory hands out a new stream at position 0 over the same bytes on each call;
            // the part numbered partsCount is flagged as the last one.
            var result = restApiService.UploadDocumentPart(upload.Id,
                                                           part.PartNumber,
                                                           () => new MemoryStream(content),
                                                           part.PartNumber == partsCount,
                                                           part.Checksum,
                                                           upload.ChecksumAlgorithm,
                                                           cancellationToken);

            // The status is saved on failure too, so storage shows which parts still need sending.
            part.Status = result.IsSuccessful ? PartStatus.Successful : PartStatus.Failed;
            storageService.AddOrUpdate(part);

            if (result.IsSuccessful)
            {
                // Several parts finish at once, so the total is added atomically and the returned
                // sum is used rather than the field.
                var uploaded = Interlocked.Add(ref uploadedBytes, part.Size);
                // A length of 0 would divide by zero, so it reports 100; otherwise, for example, 1
                // of 3 bytes gives 33.33.
                UploadProgressChanged?.Invoke(this, new UploadProgressChangedEventArgs
                {
                    ProgressPercentage = contentProvider.Length == 0 ? 100 : Math.Round(100m * uploaded / contentProvider.Length, 2)
                });
            }

            return result;
        }

        private byte[] ReadPart(PartEntity part)
        {
            // Each part opens its own stream, so parts read in parallel never share a position.
            var content = new byte[part.Size];
            using (var stream = contentProvider.GetContentStream())
            {
                stream.Seek(part.Offset, SeekOrigin.Begin);
                var read = 0;
                // Read may return fewer bytes than asked, so it loops until the part is full; a
                // return of 0 means the content is shorter than when it was partitioned.
                while (read < content.Length)
                {
                    var count = stream.Read(content, read, content.Length - read);
                    if (count == 0)
                    {
                        throw new EndOfStreamException($"The content of {contentProvider.SourceId} ended before part {part.PartNumber}.");
                    }

                    read += count;
                }
            }

            return content;
        }

        private void SetStatus(UploadEntity upload, UploadStatus status)
        {
            upload.Status = status;
            storageService.Update(upload);
        }
    }
}
