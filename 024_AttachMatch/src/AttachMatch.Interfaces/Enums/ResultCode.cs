/*
 * Lists result states of a match search; members after Success = 1 count on as 2 to 5.
 */
namespace ZentaNor.EmailManagement.AttachMatch.Enums
{
    public enum ResultCode : int
    {
        Unknown = 0,

        Success = 1,

        SearchInProgress,

        Error,

        Skipped,

        Cancelled
    }
}
