/*
 * Exposes to COM a dialog that works on documents or their attachments, with result types that
 * cover both cases. Unlike DocumentOpenDialog2, a single injected implementation serves every
 * member and all three events, so one SetAuthorizationContext call reaches everything. Results
 * come back through the three events or the three Check methods, and the implementation serves
 * both. The wrapper stores nothing but the implementation reference, so replacing that reference
 * changes where later calls go.
 */
namespace ZentaNor.Client.COM.Infrastructure
{
    using System.Runtime.InteropServices;
    using Interfaces;

    [Guid("98333F3C-6815-4678-9433-F793E7886518")]
    [ProgId("ZentaNor.DocumentOpenDialogWithAttachments")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(IDocumentOpenDialogWithAttachmentsEvents))]
    public class DocumentOpenDialogWithAttachments : StandardOleMarshalObject, IDocumentOpenDialogWithAttachments
    {
        /// <summary>
        /// Hidden from COM, so clients cannot reach or replace the implementation. It is not
        /// null-checked, and every member below dereferences it.
        /// </summary>
        [ComVisible(false)]
        public IDocumentOpenDialogWithAttachmentsImpl DocumentOpenDialogWithAttachmentsImpl { get; set; }

        public DocumentOpenDialogWithAttachments(IDocumentOpenDialogWithAttachmentsImpl documentOpenDialogWithAttachmentsImpl)
        {
            DocumentOpenDialogWithAttachmentsImpl = documentOpenDialogWithAttachmentsImpl;
        }

        /// <summary>
        /// OpenResultEvent and OpenReadOnlyPdfResultEvent share the
        /// ProcessDocumentOrAttachmentEventHandler delegate type, but each is forwarded to its own
        /// event on the implementation. Adding a handler to one therefore does not subscribe it to
        /// the other.
        /// </summary>
        public event ProcessDocumentOrAttachmentEventHandler OpenResultEvent
        {
            add => DocumentOpenDialogWithAttachmentsImpl.OpenResultEvent += value;
            remove => DocumentOpenDialogWithAttachmentsImpl.OpenResultEvent -= value;
        }

        public event SelectDocumentOrAttachmentResultEventHandler SelectResultEvent
        {
            add => DocumentOpenDialogWithAttachmentsImpl.SelectResultEvent += value;
            remove => DocumentOpenDialogWithAttachmentsImpl.SelectResultEvent -= value;
        }

        /// <summary>
        /// The handler is added to the implementation's OpenReadOnlyPdfResultEvent. COM sinks
        /// receive this event through IDocumentOpenDialogWithAttachmentsEvents, whose member names
        /// must match the event names here.
        /// </summary>
        public event ProcessDocumentOrAttachmentEventHandler OpenReadOnlyPdfResultEvent
        {
            add => DocumentOpenDialogWithAttachmentsImpl.OpenReadOnlyPdfResultEvent += value;
            remove => DocumentOpenDialogWithAttachmentsImpl.OpenReadOnlyPdfResultEvent -= value;
        }

        public void SetAuthorizationContext(IAuthorizationContext context)
        {
            DocumentOpenDialogWithAttachmentsImpl.SetAuthorizationContext(context);
        }

        /// <summary>
        /// Returns the implementation's collection as it is; the wrapper neither caches nor copies
        /// it.
        /// </summary>
        public IOpenDocumentOrAttachmentResultsCollection CheckResult()
        {
            return DocumentOpenDialogWithAttachmentsImpl.CheckResult();
        }

        public ISelectDocumentOrAttachmentResult CheckSelectResult()
        {
            return DocumentOpenDialogWithAttachmentsImpl.CheckSelectResult();
        }

        public IOpenDocumentOrAttachmentResultsCollection CheckOpenReadOnlyPdfResult()
        {
            return DocumentOpenDialogWithAttachmentsImpl.CheckOpenReadOnlyPdfResult();
        }

        public void Open(string navigationPath = null, string fileTypes = null, bool showBrowseLocal = false, bool allowMultiSelection = false, object parentWindowHandle = null, bool raiseEvent = true, bool doNotShowActivity = false)
        {
            DocumentOpenDialogWithAttachmentsImpl.Open(navigationPath, fileTypes, showBrowseLocal, allowMultiSelection, parentWindowHandle, raiseEvent, doNotShowActivity);
        }

        /// <summary>
        /// Unlike Open and the two read-only methods, Select takes no doNotShowActivity argument,
        /// so the implementation's Select is called with six arguments.
        /// </summary>
        public void Select(string dialogTitle, string selectButtonCaption, string fileTypes, bool allowMultiSelection = false, object parentWindowHandle = null, bool raiseEvent = true)
        {
            DocumentOpenDialogWithAttachmentsImpl.Select(dialogTitle, selectButtonCaption, fileTypes, allowMultiSelection, parentWindowHandle, raiseEvent);
        }

        public void OpenAsReadonly(string navigationPath = null, string dialogTitle = null, string fileTypes = null, bool showBrowseLocal = false, bool allowMultiSelection = false, object parentWindowHandle = null, bool raiseEvent = true, bool doNotShowActivity = false)
        {
            DocumentOpenDialogWithAttachmentsImpl.OpenAsReadonly(navigationPath, dialogTitle, fileTypes, showBrowseLocal, allowMultiSelection, parentWindowHandle, raiseEvent, doNotShowActivity);
        }

        /// <summary>
        /// All eight arguments, defaults included, reach the implementation in the same order.
        /// raiseEvent is only handed on, and the implementation decides whether
        /// OpenReadOnlyPdfResultEvent fires.
        /// </summary>
        public void OpenReadOnlyPdf(string navigationPath = null, string dialogTitle = null, string fileTypes = null, bool showBrowseLocal = false, bool allowMultiSelection = false, object parentWindowHandle = null, bool raiseEvent = true, bool doNotShowActivity = false)
        {
            DocumentOpenDialogWithAttachmentsImpl.OpenReadOnlyPdf(navigationPath, dialogTitle, fileTypes, showBrowseLocal, allowMultiSelection, parentWindowHandle, raiseEvent, doNotShowActivity);
        }
    }
}
