/*
 * Gives COM clients one object for checkin, checkout, save, download, import, profile editing and
 * local document lookup, plus seven result events, all forwarded to an IExtensibilityServiceImpl.
 * Only GetLocalDocumentInfo and CheckSaveResult return a value. For the other operations, outcomes
 * are visible only through the events, which COM sinks receive via IExtensibilityEvents. It is
 * registered under a renviDex ProgId rather than the ZentaNor prefix used by the other classes.
 */
namespace ZentaNor.Client.COM.Infrastructure
{
    using System;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using Helpers;
    using Extensibility.Helpers;
    using Interfaces;

    [Guid("F4F5BBD9-53D5-4F0B-B4BE-8C9B7C8DB2EE")]
    [ProgId("renviDex.ExtensibilityService")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(IExtensibilityEvents))]
    public class ExtensibilityService : StandardOleMarshalObject, IExtensibilityService
    {
        /// <summary>
        /// Hidden from COM. Every method and event accessor uses it without a null check.
        /// </summary>
        [ComVisible(false)]
        public IExtensibilityServiceImpl ExtensibilityServiceImpl { get; set; }

        public ExtensibilityService(IExtensibilityServiceImpl extensibilityServiceImpl)
        {
            ExtensibilityServiceImpl = extensibilityServiceImpl;
        }

        /// <summary>
        /// Virtual, as in DocumentSaveDialog, so a subclass can pass the context on to more Impls.
        /// </summary>
        public virtual void SetAuthorizationContext(IAuthorizationContext context)
        {
            ExtensibilityServiceImpl.SetAuthorizationContext(context);
        }

        public event SaveResultEventHandler SaveResultEvent
        {
            add => ExtensibilityServiceImpl.SaveResultEvent += value;
            remove => ExtensibilityServiceImpl.SaveResultEvent -= value;
        }

        public event CheckInResultEventHandler CheckInResultEvent
        {
            add => ExtensibilityServiceImpl.CheckInResultEvent += value;
            remove => ExtensibilityServiceImpl.CheckInResultEvent -= value;
        }

        /// <summary>
        /// Check-out results use ProcessDocumentEventHandler, so subscribers must accept that
        /// signature rather than a check-out specific one.
        /// </summary>
        public event ProcessDocumentEventHandler CheckOutResultEvent
        {
            add => ExtensibilityServiceImpl.CheckOutResultEvent += value;
            remove => ExtensibilityServiceImpl.CheckOutResultEvent -= value;
        }

        public event DownloadResultEventHandler DownloadResultEvent
        {
            add => ExtensibilityServiceImpl.DownloadResultEvent += value;
            remove => ExtensibilityServiceImpl.DownloadResultEvent -= value;
        }

        /// <summary>
        /// There are two separate import events, each stored on its own Impl event. How many times
        /// each fires per Import call is up to the Impl.
        /// </summary>
        public event DocumentImportedEventHandler DocumentImportedEvent
        {
            add => ExtensibilityServiceImpl.DocumentImportedEvent += value;
            remove => ExtensibilityServiceImpl.DocumentImportedEvent -= value;
        }

        public event DocumentsImportFinishedEventHandler DocumentsImportFinishedEvent
        {
            add => ExtensibilityServiceImpl.DocumentsImportFinishedEvent += value;
            remove => ExtensibilityServiceImpl.DocumentsImportFinishedEvent -= value;
        }

        public event EditProfileEventHandler EditProfileResultEvent
        {
            add => ExtensibilityServiceImpl.EditProfileResultEvent += value;
            remove => ExtensibilityServiceImpl.EditProfileResultEvent -= value;
        }

        public void Checkin(string filePath)
        {
            ExtensibilityServiceImpl.Checkin(filePath);
        }

        /// <summary>
        /// version is typed object, so COM clients can pass a VARIANT or omit it. A null value is
        /// forwarded as is.
        /// </summary>
        public void Checkout(string id, object version = null, bool addToRecents = true)
        {
            ExtensibilityServiceImpl.Checkout(id, version, addToRecents);
        }

        /// <summary>
        /// addToRecents and raiseEvent both default to true for C# callers of the class type.
        /// </summary>
        public void Save(string fullFilePath, bool addToRecents = true, bool raiseEvent = true)
        {
            ExtensibilityServiceImpl.Save(fullFilePath, addToRecents, raiseEvent);
        }

        public IDocumentInfo GetLocalDocumentInfo(string fullFileName)
        {
            return ExtensibilityServiceImpl.GetLocalDocumentInfo(fullFileName);
        }

        /// <summary>
        /// The argument order differs from Checkout: the local folder comes first, then docID,
        /// followed by the same optional version and addToRecents.
        /// </summary>
        public void Download(string localFolderPath, string docID, object version = null, bool addToRecents = true)
        {
            ExtensibilityServiceImpl.Download(localFolderPath, docID, version, addToRecents);
        }

        public void Import(IImportDocumentsRequestCollection importRequests)
        {
            ExtensibilityServiceImpl.Import(importRequests);
        }

        /// <summary>
        /// The only polling getter in this class; there is no such getter for checkin, checkout,
        /// download or import results.
        /// </summary>
        public ISaveResult CheckSaveResult()
        {
            return ExtensibilityServiceImpl.CheckSaveResult();
        }

        /// <summary>
        /// Unlike EditProfileDialog.Show, attributes has no default here, and no parent window or
        /// raiseEvent is passed.
        /// </summary>
        public void EditProfile(string docID, IProfileAttributesCollection attributes)
        {
            ExtensibilityServiceImpl.EditProfile(docID, attributes);
        }

        [ComRegisterFunction]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void Register(Type t)
        {
            try
            {
                // Exceptions from registration are traced by message and rethrown unchanged.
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
