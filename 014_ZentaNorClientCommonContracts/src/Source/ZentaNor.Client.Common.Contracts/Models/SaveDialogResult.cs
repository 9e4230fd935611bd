/*
 * Enumerates save dialog outcomes; Success is an alias for Saved at 0.
 */
namespace ZentaNor.Client.Common.Contracts.Models
{
    public enum SaveDialogResult
    {
        Saved,
        Canceled,
        UnauthenticatedSaveBehavior,
        UseStandardBehavior,
        CustomDialogOpen,
        Success = Saved,
        /// <summary>
        /// Without the +1 this would follow Success and take the value 1, the same as Canceled.
        /// </summary>
        SaveOnly = CustomDialogOpen + 1,
        SaveAndDoProfileAttributeSynch
    }
}
