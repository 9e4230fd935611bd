/*
 * Names the two outcomes an upload can report when it finishes.
 */
namespace ZentaNor.DocumentUploader.Contracts.Enumerations
{
    public enum UploadResult
    {
        Success,
        Failure
    }
}
