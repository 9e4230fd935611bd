/*
 * Publishes a save-as dialog to COM under its own GUID and ProgId, and exposes its events through
 * IDocumentSaveDialogEvents. Every member forwards to the IDocumentSaveDialogImpl held in
 * DocumentSaveDialogImpl, and event subscriptions are stored on that Impl, so the Impl raises
 * them. SaveAs returns nothing: its outcome is available only through SaveAsResultEvent or
 * CheckResult, and both of these also read from the Impl.
 */
namespace ZentaNor.Client.COM.Infrastructure
{
    using System;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using Helpers;
    using Extensibility.Helpers;
    using Interfaces;

    [Guid("F7707281-9E12-4A46-A7E9-C6429CD3629B")]
    [ProgId("ZentaNor.DocumentSaveDialog")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(IDocumentSaveDialogEvents))]
    public class DocumentSaveDialog : StandardOleMarshalObject, IDocumentSaveDialog
    {
        /// <summary>
        /// Hidden from COM and set by the constructor without a null check. Replacing it later
        /// leaves any handlers already added by the event accessors attached to the previous Impl.
        /// </summary>
        [ComVisible(false)]
        public IDocumentSaveDialogImpl DocumentSaveDialogImpl { get; set; }

        public DocumentSaveDialog(IDocumentSaveDialogImpl documentSaveDialogImpl)
        {
            DocumentSaveDialogImpl = documentSaveDialogImpl;
        }

        /// <summary>
        /// Virtual so DocumentSaveDialog2 and DocumentSaveDialog3 can extend it and pass the same
        /// context to their additional Impls.
        /// </summary>
        public virtual void SetAuthorizationContext(IAuthorizationContext context)
        {
            DocumentSaveDialogImpl.SetAuthorizationContext(context);
        }

        public event SaveResultEventHandler SaveAsResultEvent
        {
            // The handler is added to the Impl's event rather than to a field here, so COM sinks
            // connected through IDocumentSaveDialogEvents are invoked by the Impl.
            add => DocumentSaveDialogImpl.SaveAsResultEvent += value;
            remove => DocumentSaveDialogImpl.SaveAsResultEvent -= value;
        }

        public event SaveTargetSelectedEventHandler SaveTargetSelectedEvent
        {
            add => DocumentSaveDialogImpl.SaveTargetSelectedEvent += value;
            remove => DocumentSaveDialogImpl.SaveTargetSelectedEvent -= value;
        }

        public void SaveAs(
            string fullFilePath,
            string supportedExtensions,
            string selectedExtension,
            string initialNavigationPath = null,
            string cabinetId = null,
            IProfileAttributesCollection attributes = null,
            string documentName = null,
            bool checkin = false,
            bool makeOfficial = true,
            string descr = "",
            object parentWindowHandle = null,
            bool useCustomSaveTargetSelectedLogic = false,
            bool showBrowseLocal = false,
            bool raiseEvent = true)
        {
            // The C# defaults above apply only to callers holding the class type, while COM calls
            // through IDocumentSaveDialog use that interface's declared defaults. All fourteen
            // arguments are forwarded in the same order.
            DocumentSaveDialogImpl.SaveAs(
                fullFilePath,
                supportedExtensions,
                selectedExtension,
                initialNavigationPath,
                cabinetId,
                attributes,
                documentName,
                checkin,
                makeOfficial,
                descr,
                parentWindowHandle,
                useCustomSaveTargetSelectedLogic,
                showBrowseLocal,
                raiseEvent);
        }

        public ISaveResult CheckResult()
        {
            return DocumentSaveDialogImpl.CheckResult();
        }

        [ComRegisterFunction]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void Register(Type t)
        {
            // The exception message is traced and then rethrown with a bare throw, so the original
            // exception and stack reach the registration tool.
            try
            {
                RegAsmHelper.RegasmRegisterLocalServer(t);
            }
            catch (Exception e)
            {
                TraceHelper.TraceInfo(e.Message);
                throw;
            }
        }

        [ComUnregisterFunction]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void Unregister(Type t)
        {
            try
            {
                RegAsmHelper.RegasmUnregisterLocalServer(t);
            }
            catch (Exception e)
            {
                TraceHelper.TraceInfo(e.Message);
                throw;
            }
        }
    }
}
