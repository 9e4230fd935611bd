/*
 * Exposes a document-import session to COM clients, forwarding every call, result query and event
 * subscription to the injected IDocumentsImportImpl, so the wrapper keeps no state beyond that
 * reference. COM registration goes through static hooks that hand the work to RegAsmHelper and
 * trace any failure before rethrowing it. SetAuthorizationContext, InitializeImportSession and
 * CheckResult all reach the same impl instance, so a context set through one call matters to the
 * others only as far as the impl keeps it.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using ZentaNor.Client.COM;
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.Extensibility.Helpers;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.COM.Infrastructure
{
    /// <summary>
    /// ClassInterfaceType.None means COM clients see only IDocumentsImport and the
    /// IDocumentsImportEvents source interface, with no generated class interface. Deriving from
    /// StandardOleMarshalObject sends calls from other apartments through standard OLE proxies
    /// instead of the free-threaded marshaler.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(IDocumentsImportEvents))]
    [ProgId("ZentaNor.DocumentsImport")]
    [Guid("9F747CF2-908D-4F8D-863B-62F1A75A573F")]
    public class DocumentsImport : StandardOleMarshalObject, IDocumentsImport
    {
        [ComVisible(false)]
        public IDocumentsImportImpl DocumentsImportImpl { get; set; }

        public DocumentsImport(IDocumentsImportImpl documentsImportImpl)
        {
            // There is no null check, so a null impl fails on first use with a
            // NullReferenceException, not here.
            this.DocumentsImportImpl = documentsImportImpl;
        }

        /// <summary>
        /// Handlers are stored on the impl's event, so the impl raises them directly, and removal
        /// goes to the same impl.
        /// </summary>
        public event DocumentsImportSessionInitializationResultEventHandler DocumentsImportSessionInitializationResultEvent { add { DocumentsImportImpl.DocumentsImportSessionInitializationResultEvent += value; } remove { DocumentsImportImpl.DocumentsImportSessionInitializationResultEvent -= value; } }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [ComRegisterFunction]
        public static void Register(Type t)
        {
            try
            {
                RegAsmHelper.RegasmRegisterLocalServer(t);
            }
            catch (Exception e)
            {
                TraceHelper.TraceInfo(e.Message);
                // A bare throw rethrows the original exception with its stack intact, so regasm
                // still reports the failure after the message is traced.
                throw;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [ComUnregisterFunction()]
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

        public void SetAuthorizationContext(IAuthorizationContext context)
        {
            DocumentsImportImpl.SetAuthorizationContext(context);
        }

        public IDocumentsImportSessionInitializationResult CheckResult() => DocumentsImportImpl.CheckResult();

        /// <summary>
        /// The cast requires the impl to also implement IDocumentsImport; otherwise it throws
        /// InvalidCastException when called.
        /// </summary>
        public void InitializeImportSession(IStringCollection documents, bool raiseEvent = true)
        {
            ((IDocumentsImport) DocumentsImportImpl).InitializeImportSession(documents, raiseEvent);
        }
    }
}
