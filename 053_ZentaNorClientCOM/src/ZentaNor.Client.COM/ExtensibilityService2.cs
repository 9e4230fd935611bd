/*
 * Adds second-generation document operations (check-in, check-out, download, profile edit, import,
 * save, token and document-info lookups) on top of ExtensibilityService and routes each one to a
 * separate IExtensibilityServiceImpl2, while inherited members keep using the base impl. Each
 * action method passes its raiseEvent flag through, and the matching Check…Result method and
 * result event go to the same Impl2 instance. The wrapper holds nothing between a call and its
 * result, so that pairing lives entirely in the impl. SetAuthorizationContext sends the context
 * down the base chain first and then to Impl2.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.COM.Infrastructure
{
    /// <summary>
    /// COM event sinks connect through IExtensibilityEvents2, and the ProgId and Guid let clients
    /// create this level directly.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(IExtensibilityEvents2))]
    [ProgId("ZentaNor.ExtensibilityService2")]
    [Guid("C93F770B-44A0-4A48-9B19-5935EB716028")]
    public class ExtensibilityService2 : ExtensibilityService, IExtensibilityService2
    {
        /// <summary>
        /// The setter is public, so replacing the impl redirects every later call and subscription
        /// in this class. Handlers added before the swap stay on the old instance, and removing
        /// them afterwards goes to the new one.
        /// </summary>
        [ComVisible(false)]
        public IExtensibilityServiceImpl2 IExtensibilityServiceImpl2 { get; set; }

        public ExtensibilityService2(IExtensibilityServiceImpl extensibilityServiceImpl, IExtensibilityServiceImpl2 extensibilityServiceImpl2)
            : base(extensibilityServiceImpl)
        {
            this.IExtensibilityServiceImpl2 = extensibilityServiceImpl2;
        }

        /// <summary>
        /// The subscription lives on Impl2, not on this wrapper.
        /// </summary>
        public event ProcessDocumentEventHandler CheckOut2ResultEvent { add { IExtensibilityServiceImpl2.CheckOut2ResultEvent += value; } remove { IExtensibilityServiceImpl2.CheckOut2ResultEvent -= value; } }
       
#pragma warning disable CS0618 // Type or member is obsolete
        /// <summary>
        /// CS0618 is suppressed only around this declaration because something it uses is marked
        /// obsolete.
        /// </summary>
        public event DownloadResultEventHandler Download2ResultEvent { add { IExtensibilityServiceImpl2.Download2ResultEvent += value; } remove { IExtensibilityServiceImpl2.Download2ResultEvent -= value; } }
#pragma warning restore CS0618 // Type or member is obsolete

        public event EditProfileEventHandler EditProfile2ResultEvent { add { IExtensibilityServiceImpl2.EditProfile2ResultEvent += value; } remove { IExtensibilityServiceImpl2.EditProfile2ResultEvent -= value; } }

        /// <summary>
        /// Base handling runs before Impl2 gets the context. Each subclass repeats this pattern,
        /// calling base before its own impl.
        /// </summary>
        public override void SetAuthorizationContext(IAuthorizationContext context)
        {
            base.SetAuthorizationContext(context);
            IExtensibilityServiceImpl2.SetAuthorizationContext(context);
        }

        public event CheckInResultEventHandler CheckIn2ResultEvent { add { IExtensibilityServiceImpl2.CheckIn2ResultEvent += value; } remove { IExtensibilityServiceImpl2.CheckIn2ResultEvent -= value; } }

        /// <summary>
        /// The static type of the reference decides which Checkin2 runs, because new hides a member
        /// instead of overriding it. The cast also requires Impl2 to implement
        /// IExtensibilityService2, or the call throws InvalidCastException.
        /// </summary>
        public new void Checkin2(string filePath, bool uploadChanges, bool raiseEvent = true, bool addToRecents = true, bool autoLogin = true)
        {
            ((IExtensibilityService2) IExtensibilityServiceImpl2).Checkin2(filePath, uploadChanges, raiseEvent, addToRecents, autoLogin);
        }

        public IGetDocumentInfoResult GetDocumentInfo(string fullFileName, bool addNavigationPath) =>
            IExtensibilityServiceImpl2.GetDocumentInfo(fullFileName, addNavigationPath);

        public IExtensibilityTokensInfo GetActualTokens() => IExtensibilityServiceImpl2.GetActualTokens();

        public ICheckInResult CheckCheckIn2Result() => IExtensibilityServiceImpl2.CheckCheckIn2Result();
       
        /// <summary>
        /// version defaults to null and is passed on as object, so its meaning is left entirely to
        /// Impl2.
        /// </summary>
        public new void Checkout2(string id, object version = null, bool raiseEvent = true, bool addToRecents = true)
        {
            ((IExtensibilityService2) IExtensibilityServiceImpl2).Checkout2(id, version, raiseEvent, addToRecents);
        }

        public ICheckOutResult CheckCheckOut2Result() => IExtensibilityServiceImpl2.CheckCheckOut2Result();
        public new void Download2(string localFolderPath, string docId, object version = null, bool addToRecents = true, bool raiseEvent = true)
        {
            ((IExtensibilityService2) IExtensibilityServiceImpl2).Download2(localFolderPath, docId, version, addToRecents, raiseEvent);
        }

        public IDownloadResult CheckDownload2Result() => IExtensibilityServiceImpl2.CheckDownload2Result();

        public new void EditProfile2(string docId, IProfileAttributesCollection attributes, bool raiseEvent = true)
        {
            ((IExtensibilityService2) IExtensibilityServiceImpl2).EditProfile2(docId, attributes, raiseEvent);
        }

        public IEditProfileResult CheckEditProfile2Result() => IExtensibilityServiceImpl2.CheckEditProfile2Result();

        public new void Import2(IImportDocumentsRequestCollection importRequests, bool raiseEvent = true)
        {
            ((IExtensibilityService2) IExtensibilityServiceImpl2).Import2(importRequests, raiseEvent);
        }

        /// <summary>
        /// Both the per-document and the finished import events attach to Impl2, the same instance
        /// that runs Import2 and answers CheckDocumentsImportFinishedResult.
        /// </summary>
        public event DocumentImportedEventHandler DocumentImported2Event { add { IExtensibilityServiceImpl2.DocumentImported2Event += value; } remove { IExtensibilityServiceImpl2.DocumentImported2Event -= value; } }

        public event DocumentsImportFinishedEventHandler DocumentsImportFinished2Event { add { IExtensibilityServiceImpl2.DocumentsImportFinished2Event += value; } remove { IExtensibilityServiceImpl2.DocumentsImportFinished2Event -= value; } }

        public IDocumentsImportFinishedResult CheckDocumentsImportFinishedResult() => IExtensibilityServiceImpl2.CheckDocumentsImportFinishedResult();

        /// <summary>
        /// The parameter order here is addToRecents, autoLogin, raiseEvent, while Checkin2 puts
        /// raiseEvent before addToRecents and autoLogin. Callers passing arguments by position must
        /// follow each signature.
        /// </summary>
        public void Save2(string fullFilePath, bool addToRecents = true, bool autoLogin = true, bool raiseEvent = true)
        {
            ((IExtensibilityService2) IExtensibilityServiceImpl2).Save2(fullFilePath, addToRecents, autoLogin, raiseEvent);
        }

        public ISaveResult CheckSave2Result() => IExtensibilityServiceImpl2.CheckSave2Result();

        public event SaveResultEventHandler Save2ResultEvent { add { IExtensibilityServiceImpl2.Save2ResultEvent += value; } remove { IExtensibilityServiceImpl2.Save2ResultEvent -= value; } }
    }
}
