/*
 * Builds MultipartDocumentUploader instances, one per call. The caller supplies the per-call
 * values: REST service, content, document, user, upload arguments and cleanup key. The storage,
 * configuration, partition helper, lock manager, checksum provider and logger this factory was
 * built with are shared by all of them. The two public methods differ only in version handling:
 * one uploads into a given version number, the other asks for a new version and leaves the version
 * number null. Each uploader gets its executor from the executor factory when it is created, and
 * that factory may hand every uploader the same executor.
 */
using System;
using ZentaNor.Checksum.Interfaces;
using ZentaNor.DocumentUploader.Contracts.Interfaces;
using ZentaNor.DocumentUploader.Helpers;
using ZentaNor.DocumentUploader.Interfaces;
using ZentaNor.DocumentUploader.ParallelExecutor;
using ZentaNor.Logger;
using ZentaNor.Rest.Contracts.Models.V2;

namespace ZentaNor.DocumentUploader
{
    public class MultipartDocumentUploaderFactory : IMultipartDocumentUploaderFactory
    {
        private readonly IDocumentUploaderStorageService storageService;
        private readonly IDocumentUploaderConfiguration configuration;
        /// <summary>
        /// Asked once per uploader in Create, not once for the factory.
        /// </summary>
        private readonly IParallelExecutorFactory parallelExecutorFactory;
        private readonly IPartitionHelper partitionHelper;
        /// <summary>
        /// Shared by every uploader built here, so uploads of the same content source from
        /// different uploaders wait for one another.
        /// </summary>
        private readonly IUploadLockManager uploadLockManager;
        private readonly IChecksumProvider checksumProvider;
        private readonly ILogger logger;

        public MultipartDocumentUploaderFactory(IDocumentUploaderStorageService storageService,
                                                IDocumentUploaderConfiguration configuration,
                                                IParallelExecutorFactory parallelExecutorFactory,
                                                IPartitionHelper partitionHelper,
                                                IUploadLockManager uploadLockManager,
                                                IChecksumProvider checksumProvider,
                                                ILogger logger)
        {
            this.storageService = storageService;
            this.configuration = configuration;
            this.parallelExecutorFactory = parallelExecutorFactory;
            this.partitionHelper = partitionHelper;
            this.uploadLockManager = uploadLockManager;
            this.checksumProvider = checksumProvider;
            this.logger = logger;
        }

        /// <summary>
        /// Uploads into the given version number with createNewVersion false. The number is also
        /// part of the key under which an unfinished upload is found and resumed, so a resumed
        /// upload targets the same version.
        /// </summary>
        public IMultipartDocumentUploader CreateUploader(IDocumentUploaderRestApiService restApiService,
                                                         IDocumentUploaderContentProvider contentProvider,
                                                         string documentId,
                                                         int versionNumber,
                                                         DateTime? ifUnmodifiedSince,
                                                         string userId,
                                                         InitiateMultipartUploadArguments uploadArguments,
                                                         string cleanupKey)
        {
            return Create(restApiService, contentProvider, documentId, versionNumber, false, ifUnmodifiedSince, userId, uploadArguments, cleanupKey);
        }

        /// <summary>
        /// Leaves the version number null and sets createNewVersion true. Unfinished uploads of
        /// this kind match one another on the null version, so a new-version upload with the same
        /// source, content, document, user and algorithm resumes the earlier one rather than
        /// starting another.
        /// </summary>
        public IMultipartDocumentUploader CreateUploaderForNewVersion(IDocumentUploaderRestApiService restApiService,
                                                                      IDocumentUploaderContentProvider contentProvider,
                                                                      string documentId,
                                                                      DateTime? ifUnmodifiedSince,
                                                                      string userId,
                                                                      InitiateMultipartUploadArguments uploadArguments,
                                                                      string cleanupKey)
        {
            return Create(restApiService, contentProvider, documentId, null, true, ifUnmodifiedSince, userId, uploadArguments, cleanupKey);
        }

        /// <summary>
        /// The single place where the shared services and the per-call values meet. The argument
        /// order must match the uploader constructor, where documentId, userId and cleanupKey are
        /// all strings, so swapping them would still compile.
        /// </summary>
        private IMultipartDocumentUploader Create(IDocumentUploaderRestApiService restApiService,
                                                  IDocumentUploaderContentProvider contentProvider,
                                                  string documentId,
                                                  int? versionNumber,
                                                  bool createNewVersion,
                                                  DateTime? ifUnmodifiedSince,
                                                  string userId,
                                                  InitiateMultipartUploadArguments uploadArguments,
                                                  string cleanupKey)
        {
            return new MultipartDocumentUploader(restApiService,
                                                 contentProvider,
                                                 documentId,
                                                 versionNumber,
                                                 createNewVersion,
                                                 ifUnmodifiedSince,
                                                 userId,
                                                 uploadArguments,
                                                 cleanupKey,
                                                 storageService,
                                                 configuration,
                                                 parallelExecutorFactory.Create(),
                                                 partitionHelper,
                                                 uploadLockManager,
                                                 checksumProvider,
                                                 logger);
        }
    }
}
