/*
 * Exposes the extensibility operations through IExtensibilityServiceImpl by passing every event
 * subscription and method call straight to one injected IExtensibilityProvider. Apart from that
 * provider reference the class holds no state, so event handlers, pending results and document
 * data all live on the provider. Checkout and Download first run their untyped version argument
 * through ComDataHelper.CheckVersion; the other calls pass their arguments on unchanged.
 * SetAuthorizationContext is virtual so a derived class can hand the context to further providers.
 */
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.Common.Contracts.Interfaces;

namespace ZentaNor.Client.BusinessLogic.ComImplementations
{
    /// <summary>
    /// Thin adapter: each member maps one to one onto a provider member of the same name, and
    /// nothing is cached or validated here.
    /// </summary>
    public class ExtensibilityServiceImpl : IExtensibilityServiceImpl
    {
        #region Fields

        /// <summary>
        /// The only dependency; every event accessor and method call below goes through it, so
        /// replacing it changes where all work and state reside.
        /// </summary>
        private readonly IExtensibilityProvider extensibilityProvider;

        #endregion

        #region Ctor

        public ExtensibilityServiceImpl(IExtensibilityProvider extensibilityProvider)
        {
            this.extensibilityProvider = extensibilityProvider;
        }
        #endregion

        #region IExtesnibilityService Events

        /// <summary>
        /// Custom add and remove accessors store handlers on the provider, not in this object, so
        /// removing a handler only works if the same delegate reaches the provider again.
        /// </summary>
        public event SaveResultEventHandler SaveResultEvent
        {
            add => extensibilityProvider.SaveResultEvent += value;
            remove => extensibilityProvider.SaveResultEvent -= value;
        }

        public event CheckInResultEventHandler CheckInResultEvent
        {
            add => extensibilityProvider.CheckInResultEvent += value;
            remove => extensibilityProvider.CheckInResultEvent -= value;
        }

        public event ProcessDocumentEventHandler CheckOutResultEvent
        {
            add => extensibilityProvider.CheckOutResultEvent += value;
            remove => extensibilityProvider.CheckOutResultEvent -= value;
        }

        public event DownloadResultEventHandler DownloadResultEvent
        {
            add => extensibilityProvider.DownloadResultEvent += value;
            remove => extensibilityProvider.DownloadResultEvent -= value;
        }

        public event DocumentImportedEventHandler DocumentImportedEvent
        {
            add => extensibilityProvider.DocumentImportedEvent += value;
            remove => extensibilityProvider.DocumentImportedEvent -= value;
        }

        public event DocumentsImportFinishedEventHandler DocumentsImportFinishedEvent
        {
            add => extensibilityProvider.DocumentsImportFinishedEvent += value;
            remove => extensibilityProvider.DocumentsImportFinishedEvent -= value;
        }

        public event EditProfileEventHandler EditProfileResultEvent
        {
            add => extensibilityProvider.EditProfileResultEvent += value;
            remove => extensibilityProvider.EditProfileResultEvent -= value;
        }

        #endregion

        #region IExtensibilityService Methods
        public void Checkin(string filePath)
        {
            extensibilityProvider.Checkin(filePath);
        }

        public void Checkout(string id, object version = null, bool addToRecents = true)
        {
            // The caller's loosely typed version is not forwarded as is; whatever
            // ComDataHelper.CheckVersion returns is what the provider receives.
            var checkVersion = ComDataHelper.CheckVersion(version);
            extensibilityProvider.Checkout(id, checkVersion, addToRecents);
        }

        /// <summary>
        /// Virtual so that ExtensibilityServiceImpl2 can also pass the context to its second
        /// provider after this call.
        /// </summary>
        public virtual void SetAuthorizationContext(IAuthorizationContext context)
        {
            extensibilityProvider.SetAuthorizationContext(context);
        }

        public void Save(string fullFilePath, bool addToRecents = true, bool raiseEvent = true)
        {
            extensibilityProvider.Save(fullFilePath, addToRecents, raiseEvent);
        }

        public IDocumentInfo GetLocalDocumentInfo(string fullFileName)
        {
            return extensibilityProvider.GetLocalDocumentInfo(fullFileName);
        }

        public void Download(string localFolderPath, string docID, object version = null, bool addToRecents = true)
        {
            var checkVersion = ComDataHelper.CheckVersion(version);
            extensibilityProvider.Download(localFolderPath, docID, checkVersion, addToRecents);
        }

        public void Import(IImportDocumentsRequestCollection importRequests)
        {
            extensibilityProvider.Import(importRequests);
        }

        /// <summary>
        /// Returns the provider's result object directly; this class adds nothing and keeps no
        /// copy.
        /// </summary>
        public ISaveResult CheckSaveResult()
        {
            return extensibilityProvider.CheckSaveResult();
        }

        public void EditProfile(string docID, IProfileAttributesCollection attributes)
        {
            extensibilityProvider.EditProfile(docID, attributes);
        }

        #endregion
    }
}
