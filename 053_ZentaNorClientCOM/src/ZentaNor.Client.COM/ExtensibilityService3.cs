/*
 * Third service level. It redeclares every level-2 method and event so they route to
 * IExtensibilityServiceImpl3 instead of Impl2, and it adds the deleted-shell checks and
 * GetDocumentInfo2. The redeclarations hide the level-2 members instead of overriding them, so a
 * reference typed as ExtensibilityService2 still reaches Impl2, while one typed as
 * ExtensibilityService3 or a subclass reaches Impl3. Impl2 is still built and still receives the
 * authorization context, but the level-2 members declared here do not use it. Like the lower
 * levels, the wrapper keeps no state beyond its impl references.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.COM.Infrastructure
{
    /// <summary>
    /// COM sinks receive events from this level through IExtensibilityEvents3.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(IExtensibilityEvents3))]
    [ProgId("ZentaNor.ExtensibilityService3")]
    [Guid("BC377D5C-DC78-4994-ACDC-7689DE1D1615")]
    public class ExtensibilityService3 : ExtensibilityService2, IExtensibilityService3
    {
        /// <summary>
        /// The setter is public here too: swapping the impl redirects later calls, and handlers
        /// already added stay on the old instance.
        /// </summary>
        [ComVisible(false)]
        public IExtensibilityServiceImpl3 IExtensibilityServiceImpl3 { get; set; }

        public ExtensibilityService3(IExtensibilityServiceImpl extensibilityServiceImpl, IExtensibilityServiceImpl2 extensibilityServiceImpl2, IExtensibilityServiceImpl3 extensibilityServiceImpl3)
            : base(extensibilityServiceImpl, extensibilityServiceImpl2)
        {
            this.IExtensibilityServiceImpl3 = extensibilityServiceImpl3;
        }


        /// <summary>
        /// This hides the ExtensibilityService2 event of the same name. A handler added through an
        /// ExtensibilityService2-typed reference lands on Impl2's event, not Impl3's.
        /// </summary>
        public event ProcessDocumentEventHandler CheckOut2ResultEvent
        {
            add { IExtensibilityServiceImpl3.CheckOut2ResultEvent += value; }
            remove { IExtensibilityServiceImpl3.CheckOut2ResultEvent -= value; }
        }

#pragma warning disable CS0618 // Type or member is obsolete
        public event DownloadResultEventHandler Download2ResultEvent
        {
            add { IExtensibilityServiceImpl3.Download2ResultEvent += value; }
            remove { IExtensibilityServiceImpl3.Download2ResultEvent -= value; }
        }
#pragma warning restore CS0618 // Type or member is obsolete
        public event EditProfileEventHandler EditProfile2ResultEvent
        {
            add { IExtensibilityServiceImpl3.EditProfile2ResultEvent += value; }
            remove { IExtensibilityServiceImpl3.EditProfile2ResultEvent -= value; }
        }

        public event CheckInResultEventHandler CheckIn2ResultEvent
        {
            add { IExtensibilityServiceImpl3.CheckIn2ResultEvent += value; }
            remove { IExtensibilityServiceImpl3.CheckIn2ResultEvent -= value; }
        }

        /// <summary>
        /// The cast requires Impl3 to implement IExtensibilityService3, and the level-2 argument
        /// list is passed on unchanged.
        /// </summary>
        public new void Checkin2(string filePath, bool uploadChanges, bool raiseEvent = true, bool addToRecents = true, bool autoLogin = true)
        {
            ((IExtensibilityService3) IExtensibilityServiceImpl3).Checkin2(filePath, uploadChanges, raiseEvent, addToRecents, autoLogin);
        }

        public new IGetDocumentInfoResult GetDocumentInfo(string fullFileName, bool addNavigationPath) => IExtensibilityServiceImpl3.GetDocumentInfo(fullFileName, addNavigationPath);

        public new IExtensibilityTokensInfo GetActualTokens() => IExtensibilityServiceImpl3.GetActualTokens();

        public new ICheckInResult CheckCheckIn2Result() => IExtensibilityServiceImpl3.CheckCheckIn2Result();

        public new void Checkout2(string id, object version = null, bool raiseEvent = true, bool addToRecents = true)
        {
            ((IExtensibilityService3) IExtensibilityServiceImpl3).Checkout2(id, version, raiseEvent, addToRecents);
        }

        public new ICheckOutResult CheckCheckOut2Result() => IExtensibilityServiceImpl3.CheckCheckOut2Result();

        public new void Download2(string localFolderPath, string docId, object version = null, bool addToRecents = true, bool raiseEvent = true)
        {
            ((IExtensibilityService3) IExtensibilityServiceImpl3).Download2(localFolderPath, docId, version, addToRecents, raiseEvent);
        }

        public new IDownloadResult CheckDownload2Result() => IExtensibilityServiceImpl3.CheckDownload2Result();

        public new void EditProfile2(string docId, IProfileAttributesCollection attributes, bool raiseEvent = true)
        {
            ((IExtensibilityService3) IExtensibilityServiceImpl3).EditProfile2(docId, attributes, raiseEvent);
        }

        public new IEditProfileResult CheckEditProfile2Result() => IExtensibilityServiceImpl3.CheckEditProfile2Result();

        public new void Import2(IImportDocumentsRequestCollection importRequests, bool raiseEvent = true)
        {
            ((IExtensibilityService3) IExtensibilityServiceImpl3).Import2(importRequests, raiseEvent);
        }

        /// <summary>
        /// If a caller subscribes here and calls Import2 through the same ExtensibilityService3
        /// reference, the call and its events stay on Impl3. Mixing reference types splits them
        /// between Impl2 and Impl3.
        /// </summary>
        public event DocumentImportedEventHandler DocumentImported2Event
        {
            add { IExtensibilityServiceImpl3.DocumentImported2Event += value; }
            remove { IExtensibilityServiceImpl3.DocumentImported2Event -= value; }
        }

        public event DocumentsImportFinishedEventHandler DocumentsImportFinished2Event
        {
            add { IExtensibilityServiceImpl3.DocumentsImportFinished2Event += value; }
            remove { IExtensibilityServiceImpl3.DocumentsImportFinished2Event -= value; }
        }

        public new IDocumentsImportFinishedResult CheckDocumentsImportFinishedResult() => IExtensibilityServiceImpl3.CheckDocumentsImportFinishedResult();

        public new void Save2(string fullFilePath, bool addToRecents = true, bool autoLogin = true, bool raiseEvent = true)
        {
            ((IExtensibilityService3) IExtensibilityServiceImpl3).Save2(fullFilePath, addToRecents, autoLogin, raiseEvent);
        }

        public new ISaveResult CheckSave2Result() => IExtensibilityServiceImpl3.CheckSave2Result();

        public event SaveResultEventHandler Save2ResultEvent
        {
            add { IExtensibilityServiceImpl3.Save2ResultEvent += value; }
            remove { IExtensibilityServiceImpl3.Save2ResultEvent -= value; }
        }

        /// <summary>
        /// Unlike GetDocumentInfo, this takes only the file name and returns the newer
        /// IGetDocumentInfoResult2.
        /// </summary>
        public IGetDocumentInfoResult2 GetDocumentInfo2(string fullFileName) => IExtensibilityServiceImpl3.GetDocumentInfo2(fullFileName);

        /// <summary>
        /// On an ExtensibilityService3, the context goes first to the base service, then to Impl2
        /// through ExtensibilityService2, and last to Impl3 here.
        /// </summary>
        public override void SetAuthorizationContext(IAuthorizationContext context)
        {
            base.SetAuthorizationContext(context);
            IExtensibilityServiceImpl3.SetAuthorizationContext(context);
        }

        /// <summary>
        /// This form returns nothing, while CheckDeletedShell returns a bool directly.
        /// CheckDeletedShellResult and DocumentDeletedShellEvent are forwarded to the same Impl3.
        /// </summary>
        public void CheckDeletedShellAsync(string fileName)
        {
            IExtensibilityServiceImpl3.CheckDeletedShellAsync(fileName);
        }

        public bool CheckDeletedShell(string fileName) => IExtensibilityServiceImpl3.CheckDeletedShell(fileName);
        public IDeletedShellResult CheckDeletedShellResult() => IExtensibilityServiceImpl3.CheckDeletedShellResult();

        public event DocumentDeletedShellEventHandler DocumentDeletedShellEvent { add { IExtensibilityServiceImpl3.DocumentDeletedShellEvent += value; } remove { IExtensibilityServiceImpl3.DocumentDeletedShellEvent -= value; } }
    }
}
