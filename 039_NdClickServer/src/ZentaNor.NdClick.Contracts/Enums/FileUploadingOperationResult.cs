/*
 * The outcome of one file upload; Unknown is the default value 0.
 */
namespace ZentaNor.NdClick.Contracts.Enums
{
    public enum FileUploadingOperationResult
    {
        Unknown,
        Uploaded,
        Skipped,
        Error
    }
}
