/*
 * Exposes two attachment operations to COM, showing a save dialog and uploading an attachment.
 * Each operation has its own event and its own Check method, and everything is forwarded to one
 * injected implementation. The events reach COM sinks through ISaveAttachmentDialogResultEvents.
 * The wrapper keeps no results, so the two Check methods return whatever the implementation
 * currently holds.
 */
namespace ZentaNor.Client.COM.Infrastructure
{
    using System.Runtime.InteropServices;
    using Interfaces;

    [Guid("EB93BC4F-367A-4244-A3B5-3A1A10746557")]
    [ProgId("ZentaNor.SaveAttachmentDialog")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(ISaveAttachmentDialogResultEvents))]
    public class SaveAttachmentDialog : StandardOleMarshalObject, ISaveAttachmentDialog
    {
        /// <summary>
        /// Hidden from COM and not null-checked; every forwarded member dereferences it.
        /// </summary>
        [ComVisible(false)]
        public ISaveAttachmentDialogImpl SaveAttachmentDialogImpl { get; set; }

        public SaveAttachmentDialog(ISaveAttachmentDialogImpl saveAttachmentDialogImpl)
        {
            SaveAttachmentDialogImpl = saveAttachmentDialogImpl;
        }

        public event SaveAttachmentDialogResultEventHandler SaveAttachmentDialogResultEvent
        {
            add => SaveAttachmentDialogImpl.SaveAttachmentDialogResultEvent += value;
            remove => SaveAttachmentDialogImpl.SaveAttachmentDialogResultEvent -= value;
        }

        public event UploadAttachmentResultEventHandler UploadAttachmentResultEvent
        {
            add => SaveAttachmentDialogImpl.UploadAttachmentResultEvent += value;
            remove => SaveAttachmentDialogImpl.UploadAttachmentResultEvent -= value;
        }

        public void SetAuthorizationContext(IAuthorizationContext context)
        {
            SaveAttachmentDialogImpl.SetAuthorizationContext(context);
        }

        /// <summary>
        /// attachmentType, both file paths and supportedExtensions are required, and the other
        /// seven parameters have defaults. All eleven reach the implementation in the same order,
        /// so the two calls must be kept in step when parameters change.
        /// </summary>
        public void ShowSaveAttachmentDialog(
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
            bool raiseEvent = true)
        {
            SaveAttachmentDialogImpl.ShowSaveAttachmentDialog(attachmentType, originalFilePath, revisedFilePath, supportedExtensions, initialFileName,
                initialExtension, initialDescription, dialogTitle, mainButtonCaption, parentWindowHandler, raiseEvent);
        }

        /// <summary>
        /// Forwards the info object, the file path and raiseEvent unchanged. Its matching pair is
        /// UploadAttachmentResultEvent and CheckUploadAttachmentOperationResult, which are separate
        /// from the save dialog's event and check.
        /// </summary>
        public void UploadAttachment(ISaveAttachmentInfo attachmentInfo, string attachmentFilePath, bool raiseEvent = true)
        {
            SaveAttachmentDialogImpl.UploadAttachment(attachmentInfo, attachmentFilePath, raiseEvent);
        }

        public IAttachmentOperationResult CheckShowSaveAttachmentOperationResult()
        {
            return SaveAttachmentDialogImpl.CheckShowSaveAttachmentOperationResult();
        }

        public IAttachmentOperationResult CheckUploadAttachmentOperationResult()
        {
            return SaveAttachmentDialogImpl.CheckUploadAttachmentOperationResult();
        }
    }
}
