/*
 * Names error codes; FileSizeExceeded is its only value, numbered 0.
 */
namespace ZentaNor.NdClick.Contracts.Enums
{
    public enum ErrorCode
    {
        FileSizeExceeded
    }
}
