/*
 * Publishes a stand-alone save dialog that adds an isSubVersion flag to every save call and
 * returns ISaveWithSubVersioningResult instead of ISaveResult. It does not derive from
 * DocumentSaveDialog. Instead, one IDocumentSaveDialogWithSubVersioningImpl serves three ways of
 * saving: SaveAs with SaveAsResultEvent and CheckResult, ShowSaveDialog with
 * ShowSaveDialogResultEvent and CheckShowSaveDialogResult, and ShowSaveDialogSynchronously, which
 * returns its result directly. Events reach COM sinks through
 * IDocumentSaveDialogWithSubVersioningEvents, and the registration hooks match those of
 * DocumentSaveDialog.
 */
namespace ZentaNor.Client.COM.Infrastructure
{
    using System;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using Helpers;
    using Extensibility.Helpers;
    using Interfaces;

    [Guid("838F97EB-13B0-46E4-B537-737F9F6C9FFC")]
    [ProgId("ZentaNor.DocumentSaveDialogWithSubVersioning")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(IDocumentSaveDialogWithSubVersioningEvents))]
    public class DocumentSaveDialogWithSubVersioning : StandardOleMarshalObject, IDocumentSaveDialogWithSubVersioning
    {
        /// <summary>
        /// Hidden from COM and never null-checked. Every method, event accessor and result getter
        /// goes through it, so it must be set before any COM call.
        /// </summary>
        [ComVisible(false)]
        public IDocumentSaveDialogWithSubVersioningImpl DocumentSaveDialogWithSubVersioningImpl { get; set; }

        public DocumentSaveDialogWithSubVersioning(IDocumentSaveDialogWithSubVersioningImpl documentSaveDialogWithSubVersioningImpl)
        {
            DocumentSaveDialogWithSubVersioningImpl = documentSaveDialogWithSubVersioningImpl;
        }

        /// <summary>
        /// Only one Impl receives the context here, unlike DocumentSaveDialog2 and 3, which pass it
        /// on to each of theirs.
        /// </summary>
        public virtual void SetAuthorizationContext(IAuthorizationContext context)
        {
            DocumentSaveDialogWithSubVersioningImpl.SetAuthorizationContext(context);
        }

        /// <summary>
        /// SaveAsResultEvent and ShowSaveDialogResultEvent share the
        /// SaveWithSubVersioningResultEventHandler type, so one handler method can serve both. Each
        /// subscription still lands on its own event of the Impl.
        /// </summary>
        public event SaveWithSubVersioningResultEventHandler SaveAsResultEvent
        {
            add => DocumentSaveDialogWithSubVersioningImpl.SaveAsResultEvent += value;
            remove => DocumentSaveDialogWithSubVersioningImpl.SaveAsResultEvent -= value;
        }

        /// <summary>
        /// Uses the same SaveTargetSelectedEventHandler type as DocumentSaveDialog.
        /// </summary>
        public event SaveTargetSelectedEventHandler SaveTargetSelectedEvent
        {
            add => DocumentSaveDialogWithSubVersioningImpl.SaveTargetSelectedEvent += value;
            remove => DocumentSaveDialogWithSubVersioningImpl.SaveTargetSelectedEvent -= value;
        }

        public event SaveWithSubVersioningResultEventHandler ShowSaveDialogResultEvent
        {
            add => DocumentSaveDialogWithSubVersioningImpl.ShowSaveDialogResultEvent += value;
            remove => DocumentSaveDialogWithSubVersioningImpl.ShowSaveDialogResultEvent -= value;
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
            bool isSubVersion = false,
            string descr = "",
            object parentWindowHandle = null,
            bool useCustomSaveTargetSelectedLogic = false,
            bool showBrowseLocal = false,
            bool raiseEvent = true)
        {
            // isSubVersion sits between makeOfficial and descr, so a positional argument list
            // written for DocumentSaveDialog.SaveAs does not line up here. All fifteen arguments
            // are forwarded in order.
            DocumentSaveDialogWithSubVersioningImpl.SaveAs(
                fullFilePath,
                supportedExtensions,
                selectedExtension,
                initialNavigationPath,
                cabinetId,
                attributes,
                documentName,
                checkin,
                makeOfficial,
                isSubVersion,
                descr,
                parentWindowHandle,
                useCustomSaveTargetSelectedLogic,
                showBrowseLocal,
                raiseEvent);
        }

        /// <summary>
        /// Returns the Impl's result as ISaveWithSubVersioningResult. Whatever ties it to an
        /// earlier SaveAs call is held by the Impl.
        /// </summary>
        public ISaveWithSubVersioningResult CheckResult()
        {
            return DocumentSaveDialogWithSubVersioningImpl.CheckResult();
        }

        public void ShowSaveDialog(
            string fullFilePath,
            string supportedExtensions,
            string selectedExtension,
            string initialNavigationPath = null,
            string cabinetId = null,
            IProfileAttributesCollection attributes = null,
            string documentName = null,
            bool makeOfficial = true,
            bool isSubVersion = false,
            string versionDescription = "",
            bool showAllFiles = false,
            object parentWindowHandle = null,
            bool showBrowseLocal = false,
            bool raiseEvent = true)
        {
            // Forwards fourteen arguments, with isSubVersion again after makeOfficial. raiseEvent
            // is passed through for the Impl to act on.
            DocumentSaveDialogWithSubVersioningImpl.ShowSaveDialog(
                fullFilePath,
                supportedExtensions,
                selectedExtension,
                initialNavigationPath,
                cabinetId,
                attributes,
                documentName,
                makeOfficial,
                isSubVersion,
                versionDescription,
                showAllFiles,
                parentWindowHandle,
                showBrowseLocal,
                raiseEvent);
        }

        /// <summary>
        /// Read from the Impl like CheckResult, but exposed as a separate getter from the one used
        /// for SaveAs.
        /// </summary>
        public ISaveWithSubVersioningResult CheckShowSaveDialogResult()
        {
            return DocumentSaveDialogWithSubVersioningImpl.CheckShowSaveDialogResult();
        }

        public ISaveWithSubVersioningResult ShowSaveDialogSynchronously(
            string fullFilePath,
            string supportedExtensions,
            string selectedExtension,
            string initialNavigationPath = null,
            string cabinetId = null,
            IProfileAttributesCollection attributes = null,
            string documentName = null,
            bool makeOfficial = true,
            bool isSubVersion = false,
            string versionDescription = "",
            bool showAllFiles = false,
            object parentWindowHandle = null,
            bool showBrowseLocal = false)
        {
            // The synchronous form, without raiseEvent. The Impl's return value is handed back to
            // the caller.
            return DocumentSaveDialogWithSubVersioningImpl.ShowSaveDialogSynchronously(
                fullFilePath,
                supportedExtensions,
                selectedExtension,
                initialNavigationPath,
                cabinetId,
                attributes,
                documentName,
                makeOfficial,
                isSubVersion,
                versionDescription,
                showAllFiles,
                parentWindowHandle,
                showBrowseLocal);
        }

        [ComRegisterFunction]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void Register(Type t)
        {
            // Same registration hook as DocumentSaveDialog: the Type is passed to RegAsmHelper,
            // and any exception message is traced before being rethrown.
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
            // Rethrowing with a bare throw keeps the original exception and stack for the
            // registration tool.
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
