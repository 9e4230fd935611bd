/*
 * Save outcomes; Canceled and Cancel, like Saved and Success, are distinct values.
 */
namespace ZentaNor.Client.Common.Models
{
    public enum SaveDialogResult
    {
        Saved,
        Canceled,
        UnauthenticatedSaveBehavior,
        UseStandardBehavior,
        Cancel,
        Error,
        Success
    }
}
