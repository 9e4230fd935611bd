using System;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    /// <summary>
    /// Interface that represents a dialog useful to save attachments on a document.
    /// </summary>
    [Guid("92708678-811E-4283-805D-C7ECBB00636E")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ISaveAttachmentDialog
    {
        /// <summary>
        /// Sets the authorization context.
        /// </summary>
        /// <param name="context">The context.</param>
        [DispId(1)]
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
        [DispId(2)]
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
            object parentWindowHandler = null, 
            bool raiseEvent = true);

        /// <summary>
        /// Uploads the attachment to the service.
        /// </summary>
        /// <param name="attachmentInfo">Attachment information</param>
        /// <param name="attachmentFilePath">Local attachment file path</param>
        /// <param name="raiseEvent">If true the result of the operation will be available in the event</param>
        [DispId(3)]
        void UploadAttachment(ISaveAttachmentInfo attachmentInfo, string attachmentFilePath, bool raiseEvent = true);
        
        /// <summary>
        /// Checks the show save attachment operation result.
        /// </summary>
        /// <returns></returns>
        [DispId(4)]
        IAttachmentOperationResult CheckShowSaveAttachmentOperationResult();
        
        /// <summary>
        /// Checks the upload attachment operation result.
        /// </summary>
        /// <returns></returns>
        [DispId(5)]
        IAttachmentOperationResult CheckUploadAttachmentOperationResult();
    }
}
