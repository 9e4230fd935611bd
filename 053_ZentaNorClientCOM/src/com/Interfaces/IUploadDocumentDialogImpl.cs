/*
 * Adds the .NET UploadDocumentDialogResultEvent to the COM-visible upload dialog interface.
 */
namespace ZentaNor.Client.COM.Interfaces
{
    public interface IUploadDocumentDialogImpl : IUploadDocumentDialog
    {
        event UploadDocumentDialogResultEventHandler UploadDocumentDialogResultEvent;
    }
}
