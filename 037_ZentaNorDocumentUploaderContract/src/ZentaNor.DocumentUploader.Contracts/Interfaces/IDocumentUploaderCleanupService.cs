/*
 * Cleanup contract that acts on whatever is stored under one string key.
 */
namespace ZentaNor.DocumentUploader.Contracts.Interfaces
{
    public interface IDocumentUploaderCleanupService
    {
        void Cleanup(string cleanupKey);
    }
}
