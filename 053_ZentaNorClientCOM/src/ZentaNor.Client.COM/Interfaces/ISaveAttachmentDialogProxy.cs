using System;

namespace ZentaNor.Client.COM.Interfaces
{
    /// <summary>
    /// Interface that represents a dialog reference
    /// </summary>
    public interface ISaveAttachmentDialogProxy
    {
        /// <summary>
        /// Occurs after save attachment dialog result is available.
        /// </summary>
        event SaveAttachmentDialogResultEventHandler SaveAttachmentDialogResultEvent;

        /// <summary>
        /// Occurs after upload attachment result is available.
        /// </summary>
        event UploadAttachmentResultEventHandler UploadAttachmentResultEvent;

        /// <summary>
        /// Sets the authorization context.
        /// </summary>
        /// <param name="context">The context.</param>
        void SetAuthorizationContext(IAuthorizationContext context);

        /// <summary>
        /// Shows the attachment save dialog.
        /// </summary>
        /// <param name="attachmentType">The attachment type.</param>
        /// <param name="originalFilePath">The original file path.</param>
        /// <param name="revisedFilePath">The revised file path.</param>
        /// <param name="supportedExtensions">The supported extensions.</param>
        /// <param name="initialFileName">The initial file name.</param>
        /// <param name="initialExtension">The initial extension.</param>
        /// <param name="initialDescription">The initial description.</param>
        /// <param name="dialogTitle">The dialog title.</param>
        /// <param name="mainButtonCaption">The main button caption.</param>
        /// <param name="parentWindowHandler">The parent window handler.</param>
        /// <param name="raiseEvent">If true the result of the operation will be available in the event</param>
        void ShowSaveAttachmentDialog(
            string attachmentType,
            string originalFilePath,
            string revisedFilePath,
            string supportedExtensions,
            string initialFileName = null,
            string initialExtension = null,
            string initialDescription = null,
            string dialogTitle = null,
            string mainButtonCaption = null,
            IntPtr? parentWindowHandler = null,
            bool raiseEvent = true);

        /// <summary>
        /// Uploads the attachment to the service.
        /// </summary>
        /// <param name="attachmentInfo">Attachment information</param>
        /// <param name="attachmentFilePath">Local attachment file path</param>
        /// <param name="raiseEvent">If true the result of the operation will be available in the event</param>
        void UploadAttachment(ISaveAttachmentInfo attachmentInfo, string attachmentFilePath, bool raiseEvent = true);

        /// <summary>
        /// Checks the show save attachment operation result.
        /// </summary>
        /// <returns></returns>
        IAttachmentOperationResult CheckShowSaveAttachmentOperationResult();

        /// <summary>
        /// Checks the upload attachment operation result.
        /// </summary>
        /// <returns></returns>
        IAttachmentOperationResult CheckUploadAttachmentOperationResult();
    }
}
