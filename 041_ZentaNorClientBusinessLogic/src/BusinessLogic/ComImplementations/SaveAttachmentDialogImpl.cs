/*
 * Covers two attachment operations on one injected proxy: a save-attachment dialog and a direct
 * upload. ShowSaveAttachmentDialog passes its parent window handle through
 * ComDataHelper.CheckParentWindowHandle and forwards all paths, extensions and captions in order.
 * UploadAttachment opens no window and forwards its arguments straight away. Each operation has
 * its own event and its own Check method, so the result of one is not read through the other's
 * members.
 */
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.BusinessLogic.ComImplementations
{
    public class SaveAttachmentDialogImpl : ISaveAttachmentDialogImpl
    {
        private readonly ISaveAttachmentDialogProxy saveAttachmentDialogProxy;

        public SaveAttachmentDialogImpl(ISaveAttachmentDialogProxy proxy)
        {
            this.saveAttachmentDialogProxy = proxy;
        }

        /// <summary>
        /// Tied to the dialog operation. UploadAttachmentResultEvent below covers the upload, and
        /// both subscribe on the proxy.
        /// </summary>
        public event SaveAttachmentDialogResultEventHandler SaveAttachmentDialogResultEvent
        {
            add
            {
                this.saveAttachmentDialogProxy.SaveAttachmentDialogResultEvent += value;
            }

            remove
            {
                this.saveAttachmentDialogProxy.SaveAttachmentDialogResultEvent -= value;
            }
        }

        public event UploadAttachmentResultEventHandler UploadAttachmentResultEvent
        {
            add
            {
                saveAttachmentDialogProxy.UploadAttachmentResultEvent += value;
            }

            remove
            {
                saveAttachmentDialogProxy.UploadAttachmentResultEvent -= value;
            }
        }

        public void SetAuthorizationContext(IAuthorizationContext context)
        {
            this.saveAttachmentDialogProxy.SetAuthorizationContext(context);
        }

        /// <summary>
        /// Optional strings default to null and are forwarded as null. This parameter is named
        /// parentWindowHandler, but it goes through the same handle check as parentWindowHandle
        /// elsewhere.
        /// </summary>
        public void ShowSaveAttachmentDialog(string attachmentType, string originalFilePath, string revisedFilePath,
            string supportedExtensions, string initialFileName = null, string initialExtension = null,
            string initialDescription = null, string dialogTitle = null, string mainButtonCaption = null,
            object parentWindowHandler = null, bool raiseEvent = true)
        {
            var parentWindowHandlerChecked = ComDataHelper.CheckParentWindowHandle(parentWindowHandler);
            this.saveAttachmentDialogProxy.ShowSaveAttachmentDialog(
                attachmentType, originalFilePath, revisedFilePath, supportedExtensions, 
                initialFileName, initialExtension, initialDescription, dialogTitle, mainButtonCaption, 
                parentWindowHandlerChecked, 
                raiseEvent);
        }

        /// <summary>
        /// No handle check, since no window is involved. attachmentInfo and the file path go on as
        /// given, with no null check here.
        /// </summary>
        public void UploadAttachment(ISaveAttachmentInfo attachmentInfo, string attachmentFilePath,bool raiseEvent = true)
        {
            this.saveAttachmentDialogProxy.UploadAttachment(attachmentInfo, attachmentFilePath, raiseEvent);
        }

        public IAttachmentOperationResult CheckShowSaveAttachmentOperationResult()
        {
            return this.saveAttachmentDialogProxy.CheckShowSaveAttachmentOperationResult();
        }

        /// <summary>
        /// Matches UploadAttachment, while CheckShowSaveAttachmentOperationResult matches the
        /// dialog. Both return the same result type.
        /// </summary>
        public IAttachmentOperationResult CheckUploadAttachmentOperationResult()
        {
            return this.saveAttachmentDialogProxy.CheckUploadAttachmentOperationResult();
        }
    }
}
