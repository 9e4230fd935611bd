/*
 * Deletes the stored uploads, with their parts, whose cleanup key matches the given key, then logs
 * how many were removed.
 */
using System.Linq;
using ZentaNor.DocumentUploader.Contracts.Interfaces;
using ZentaNor.Logger;

namespace ZentaNor.DocumentUploader
{
    public class DocumentUploaderCleanupService : IDocumentUploaderCleanupService
    {
        private readonly IDocumentUploaderStorageService storageService;
        private readonly ILogger logger;

        public DocumentUploaderCleanupService(IDocumentUploaderStorageService storageService, ILogger logger)
        {
            this.storageService = storageService;
            this.logger = logger;
        }         

        public void Cleanup(string cleanupKey)
        {         
            // ToList runs the filter once, so the same uploads are deleted and counted in the log;
            // an unmatched key gives an empty list and a logged count of zero.
            var uploads = storageService.GetUploadEntity(upload => upload.CleanupKey == cleanupKey).ToList();
            storageService.DeleteUploadsWithParts(uploads);
            logger.Debug($"Uploaded data is cleaned, number of deleted uploads: {uploads.Count}. Cleanup key: {cleanupKey}.");
        }
    }
}
