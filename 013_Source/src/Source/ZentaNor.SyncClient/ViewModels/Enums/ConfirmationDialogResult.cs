/*
 * The two outcomes of a confirmation dialog: unsync or cancel.
 */
namespace ZentaNor.SyncClient.ViewModels.Enums
{
    public enum ConfirmationDialogResult
    {
        UNSYNC,
        CANCEL
    }
}
