/*
 * Adds a third generation of document import to the level-4 service, with events for each imported
 * document and for the end of an import. Both events are subscribed directly on a level-5 proxy.
 * The import call, its result check and the authorization context all go to that same proxy, so
 * one object both runs imports and raises their events.
 */
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Decorators.Contract;

namespace ZentaNor.Client.BusinessLogic
{
    public class ExtensibilityServiceImpl5 : ExtensibilityServiceImpl4, IExtensibilityServiceImpl5
    {
        private readonly IExtensibilityServiceProxy5 extensibilityServiceProxy5;
        private IDocumentsImportFinishedResult3 importResult;

        /// <summary>
        /// Subscribing here adds the handler to the proxy's event, so the proxy decides when it
        /// fires.
        /// </summary>
        public event DocumentImportedEvent3Handler DocumentImported3Event
        {
            add => extensibilityServiceProxy5.DocumentImported3Event += value;
            remove => extensibilityServiceProxy5.DocumentImported3Event -= value;
        }

        /// <summary>
        /// The public name differs from the proxy's: this event maps to
        /// DocumentsImportFinished3Event, with the plural.
        /// </summary>
        public event DocumentsImportFinishedEvent3Handler DocumentImportFinished3Event
        {
            add => extensibilityServiceProxy5.DocumentsImportFinished3Event += value;
            remove => extensibilityServiceProxy5.DocumentsImportFinished3Event -= value;
        }

        /// <summary>
        /// Takes one proxy per level; the first four go to the base constructors and only the fifth
        /// is kept here.
        /// </summary>
        public ExtensibilityServiceImpl5(IExtensibilityProvider extensibilityProvider, IExtensibilityServiceProxy2 extensibilityServiceProxy2, IExtensibilityServiceProxy3 extensibilityServiceProxy3, IExtensibilityServiceProxy4 extensibilityServiceProxy4, IExtensibilityServiceProxy5 extensibilityServiceProxy5) 
            : base(extensibilityProvider, extensibilityServiceProxy2, extensibilityServiceProxy3, extensibilityServiceProxy4)
        {
            this.extensibilityServiceProxy5 = extensibilityServiceProxy5;
        }

        /// <summary>
        /// Completes the chain: levels up to four get the context through base, and this proxy gets
        /// it last.
        /// </summary>
        public override void SetAuthorizationContext(IAuthorizationContext context)
        {
            base.SetAuthorizationContext(context);
            extensibilityServiceProxy5.SetAuthorizationContext(context);
        }

        public IDocumentsImportFinishedResult3 CheckDocumentsImportFinishedResult3()
        {
            return extensibilityServiceProxy5.CheckDocumentsImportFinishedResult3();
        }

        /// <summary>
        /// raiseEvent defaults to true and is passed on unchanged; any effect it has on the import
        /// events is decided by the proxy.
        /// </summary>
        public void Import3(IImportDocumentsRequestCollection2 importRequests, bool raiseEvent = true)
        {
            extensibilityServiceProxy5.Import3(importRequests, raiseEvent);
        }
    }
}
