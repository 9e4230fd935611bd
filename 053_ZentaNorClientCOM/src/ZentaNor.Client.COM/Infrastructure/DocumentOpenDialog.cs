/*
 * Gives COM clients a document open and select dialog in which every member forwards to one
 * injected implementation, and the wrapper keeps no state beyond that reference.
 * ClassInterfaceType.None means COM sees only IDocumentOpenDialog. ComSourceInterfaces publishes
 * IDocumentOpenDialogEvents as the connection point, so COM sinks receive the events declared
 * here. Deriving from StandardOleMarshalObject sends cross-apartment calls through the standard
 * OLE proxy.
 */
namespace ZentaNor.Client.COM.Infrastructure
{
    using System.Runtime.InteropServices;
    using Interfaces;

    [Guid("DAD06ED0-C538-428E-9C7F-62A74839524E")]
    [ProgId("ZentaNor.DocumentOpenDialog")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(IDocumentOpenDialogEvents))]
    public class DocumentOpenDialog : StandardOleMarshalObject, IDocumentOpenDialog
    {
        /// <summary>
        /// Not visible to COM. The setter lets managed code swap the implementation, but handlers
        /// added earlier stay on the implementation that was current when they were added.
        /// </summary>
        [ComVisible(false)]
        public IDocumentOpenDialogImpl DocumentOpenDialogImpl { get; set; }

        public DocumentOpenDialog(IDocumentOpenDialogImpl documentOpenDialogImpl)
        {
            DocumentOpenDialogImpl = documentOpenDialogImpl;
        }

        /// <summary>
        /// The accessors add and remove handlers directly on the implementation's event, so the
        /// implementation decides when, and on which thread, they are raised.
        /// </summary>
        public event ProcessDocumentEventHandler OpenResultEvent
        {
            add => DocumentOpenDialogImpl.OpenResultEvent += value;
            remove => DocumentOpenDialogImpl.OpenResultEvent -= value;
        }

        public event SelectResultEventHandler SelectResultEvent
        {
            add => DocumentOpenDialogImpl.SelectResultEvent += value;
            remove => DocumentOpenDialogImpl.SelectResultEvent -= value;
        }

        /// <summary>
        /// Virtual so that DocumentOpenDialog2 can also pass the context to its second
        /// implementation.
        /// </summary>
        public virtual void SetAuthorizationContext(IAuthorizationContext context)
        {
            DocumentOpenDialogImpl.SetAuthorizationContext(context);
        }

        public IOpenResultsCollection CheckResult()
        {
            return DocumentOpenDialogImpl.CheckResult();
        }

        public ISelectResult CheckSelectResult()
        {
            return DocumentOpenDialogImpl.CheckSelectResult();
        }

        /// <summary>
        /// All arguments pass through unchanged, including the defaults used when a caller omits
        /// them. raiseEvent is only forwarded and is never acted on here.
        /// </summary>
        public void Open(string navigationPath = null, string fileTypes = null, bool showBrowseLocal = false, bool allowMultiSelection = false, object parentWindowHandle = null, bool raiseEvent = true, bool doNotShowActivity = false)
        {
            DocumentOpenDialogImpl.Open(navigationPath, fileTypes, showBrowseLocal, allowMultiSelection, parentWindowHandle, raiseEvent, doNotShowActivity);
        }

        public void Select(string dialogTitle, string selectButtonCaption, string fileTypes, bool allowMultiSelection = false, object parentWindowHandle = null, bool raiseEvent = true, bool doNotShowActivity = false)
        {
            DocumentOpenDialogImpl.Select(dialogTitle, selectButtonCaption, fileTypes, allowMultiSelection, parentWindowHandle, raiseEvent, doNotShowActivity);
        }

        public void OpenAsReadonly(string navigationPath = null, string dialogTitle = null, string fileTypes = null, bool showBrowseLocal = false, bool allowMultiSelection = false, object parentWindowHandle = null, bool raiseEvent = true, bool doNotShowActivity = false)
        {
            DocumentOpenDialogImpl.OpenAsReadonly(navigationPath, dialogTitle, fileTypes, showBrowseLocal, allowMultiSelection, parentWindowHandle, raiseEvent, doNotShowActivity);
        }
    }
}
