/*
 * Names how a document is uploaded: not at all, in one part, or in several parts.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models
{
    public enum DocumentUploadMethod
    {
        None,
        SinglePartUpload,
        MultipartUpload
    }
}
