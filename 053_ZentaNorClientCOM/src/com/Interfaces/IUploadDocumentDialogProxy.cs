/*
 * Counterpart of IUploadDocumentDialog that types the parent window as IntPtr? rather than object.
 * It marks the dialog call with JournalMethod and names its parameters "file" and "parent window";
 * raiseEvent is left unmarked.
 */
using ZentaNor.Client.COM.Helpers;
using System;

namespace ZentaNor.Client.COM.Interfaces
{
    public interface IUploadDocumentDialogProxy
    {
        event UploadDocumentDialogResultEventHandler UploadDocumentDialogResultEvent;

        void SetAuthorizationContext(IAuthorizationContext context);

        [JournalMethod]
        void ShowUploadDocumentDialog(
            [JournalParameter(Name = "file")] string filePath,
            [JournalParameter(Name = "parent window")] IntPtr? parentWindowHandle = null,
            bool raiseEvent = true);

        IUploadDocumentDialogResult CheckUploadDocumentDialogResult();
    }
}
